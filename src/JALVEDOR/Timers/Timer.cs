namespace JALVEDOR.Timers
{
	/// <summary>
	/// A repeating countdown in game seconds, driven each frame by its own TimerController. It
	/// runs from construction; Elapsed is raised each time the interval has passed.
	/// </summary>
	public class Timer
	{
		#region Delegates

		public delegate void TimerElapsed(Timer pTimer);

		#endregion


		#region Fields

		internal TimerController timerController;

		private float interval;
		private bool isRunning;

		#endregion


		#region Events

		public event TimerElapsed Elapsed;

		#endregion


		#region Constructors

		/// <summary>
		/// Starts a timer that fires every pInterval seconds.
		/// </summary>
		public Timer(float pInterval)
		{
			interval = pInterval;
			TimerController.CreateController(this);
			Start();
		}

		#endregion


		#region Properties

		/// <summary>
		/// Seconds counted since the start or the last firing; inside Elapsed, the time the
		/// interval took.
		/// </summary>
		public float TimeElapsed { get; private set; }

		#endregion


		#region Methods

		/// <summary>
		/// Runs on from the time already counted.
		/// </summary>
		public void Start()
		{
			isRunning = true;
		}

		/// <summary>
		/// Halts and keeps the time counted so far.
		/// </summary>
		public void Pause()
		{
			isRunning = false;
		}

		/// <summary>
		/// Halts and clears the count, so the next Start waits a full interval.
		/// </summary>
		public void Stop()
		{
			isRunning = false;
			TimeElapsed = 0f;
		}

		/// <summary>
		/// Stops the timer for good and removes its controller.
		/// </summary>
		public void Dispose()
		{
			Stop();
			if (timerController != null)
			{
				timerController.timer = null;
				UnityEngine.Object.Destroy(timerController);
				timerController = null;
			}
		}

		/// <summary>
		/// Adds pDeltaTime while running and fires once the interval is reached.
		/// </summary>
		internal void Update(float pDeltaTime)
		{
			if (!isRunning)
			{
				return;
			}

			TimeElapsed += pDeltaTime;
			if (TimeElapsed >= interval)
			{
				if (Elapsed != null)
				{
					Elapsed(this);
				}
				TimeElapsed = 0f;
			}
		}

		#endregion
	}
}
