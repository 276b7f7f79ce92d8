namespace JALVEDOR.CCMafia.AI
{
	/// <summary>
	/// Game time between two calls of Update, for code that is not updated every frame.
	/// </summary>
	public class DeltaTimeTracker
	{
		#region Fields

		private readonly float maxDeltaTime;
		private float lastTime;
		private bool isReset;

		#endregion


		#region Constructors

		/// <summary>
		/// DeltaTime never exceeds pMaxDeltaTime, so a long pause does not turn into one big step.
		/// </summary>
		public DeltaTimeTracker(float pMaxDeltaTime)
		{
			maxDeltaTime = pMaxDeltaTime;
			Reset();
		}

		#endregion


		#region Properties

		/// <summary>
		/// Seconds between the last two Updates.
		/// </summary>
		public float DeltaTime { get; private set; }

		#endregion


		#region Methods

		/// <summary>
		/// The next Update starts counting afresh and gives a DeltaTime of 0.
		/// </summary>
		public void Reset()
		{
			isReset = true;
		}

		public void Update()
		{
			float now = Time.time;
			if (isReset)
			{
				DeltaTime = 0f;
				isReset = false;
			}
			else
			{
				DeltaTime = System.Math.Min(now - lastTime, maxDeltaTime);
			}
			lastTime = now;
		}

		#endregion
	}
}
