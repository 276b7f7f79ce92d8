using System.Collections.Generic;

namespace JALVEDOR.DC
{
	/// <summary>
	/// Shared data by key. The owner of a piece of data creates it; anyone may look it up, also
	/// before it is created, and keeps the same container once the data arrives.
	/// </summary>
	public class DataCenter
	{
		#region Singleton

		private static DataCenter instance;

		public static DataCenter Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new DataCenter();
				}
				return instance;
			}
		}

		#endregion


		#region Fields

		private readonly Dictionary<string, IDataContainer> containers = new Dictionary<string, IDataContainer>();

		#endregion


		#region Methods

		/// <summary>
		/// The container under pKey; an empty, uninitialized one is made if the key is new.
		/// </summary>
		public DataContainer<T> GetData<T>(string pKey)
		{
			IDataContainer container;
			if (!containers.TryGetValue(pKey, out container))
			{
				container = new DataContainer<T>();
				containers[pKey] = container;
			}
			return (DataContainer<T>)container;
		}

		/// <summary>
		/// Puts pData in the container under pKey and returns the container. Listeners already on
		/// the key stay; they are not notified.
		/// </summary>
		public DataContainer<T> CreateData<T>(string pKey, T pData)
		{
			DataContainer<T> container = GetData<T>(pKey);
			container.Data = pData;
			return container;
		}

		/// <summary>
		/// Drops the key; its container loses its data and listeners.
		/// </summary>
		public void Remove(string pKey)
		{
			IDataContainer container;
			if (containers.TryGetValue(pKey, out container))
			{
				containers.Remove(pKey);
				container.Dispose();
			}
		}

		#endregion
	}
}
