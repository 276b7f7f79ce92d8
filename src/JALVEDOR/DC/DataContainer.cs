namespace JALVEDOR.DC
{
	/// <summary>
	/// Holds one piece of shared data under a DataCenter key and tells its listeners when the
	/// owner reports a change. Setting Data alone notifies nobody.
	/// </summary>
	public class DataContainer<T> : IDataContainer
	{
		#region Delegates

		public delegate void DataChangedDelegate(T pData);

		#endregion


		#region Fields

		private T data;

		#endregion


		#region Events

		/// <summary>
		/// Raised by NotifyChange with the current data.
		/// </summary>
		public event DataChangedDelegate OnDataChanged;

		#endregion


		#region Properties

		/// <summary>
		/// The shared data. Setting it marks the container initialized.
		/// </summary>
		public T Data
		{
			get { return data; }
			set
			{
				data = value;
				IsInitialized = true;
			}
		}

		/// <summary>
		/// False while the container was only looked up and no data has been set yet.
		/// </summary>
		public bool IsInitialized { get; private set; }

		/// <summary>
		/// Marks the data as changed; the listeners hear of it at the next
		/// ExecuteScheduledNotification, once for all changes made before it.
		/// </summary>
		public bool ScheduledNotificationRequested { get; set; }

		#endregion


		#region Methods

		/// <summary>
		/// Calls every listener with the current data.
		/// </summary>
		public void NotifyChange()
		{
			DataChangedDelegate handler = OnDataChanged;
			if (handler != null)
			{
				handler(data);
			}
		}

		/// <summary>
		/// Notifies the listeners if a notification was requested since the last call.
		/// </summary>
		public void ExecuteScheduledNotification()
		{
			if (ScheduledNotificationRequested)
			{
				ScheduledNotificationRequested = false;
				NotifyChange();
			}
		}

		/// <summary>
		/// Drops the data and the listeners.
		/// </summary>
		void IDataContainer.Dispose()
		{
			OnDataChanged = null;
			data = default(T);
			IsInitialized = false;
			ScheduledNotificationRequested = false;
		}

		#endregion
	}
}
