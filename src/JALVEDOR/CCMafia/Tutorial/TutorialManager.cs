using System;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.CCMafia.Tutorial
{
	/// <summary>
	/// The newbie tutorial's progress: the steps the player has completed, kept by the server as
	/// the bit mask Guide of the role info (bit n set = step n of GameTutorial done), and the step
	/// running now. Steps start and complete through the Tutorial notifications.
	/// </summary>
	public class TutorialManager
	{
		/// <summary>
		/// The tutorial steps, in the order they are played.
		/// </summary>
		public enum GameTutorial
		{
			TROOPS,
			HIRE,
			HIRE2,
			MISSIONS,
			BASE
		}

		private const int NO_STEP = -1;
		private const int ALL_STEPS = (1 << 5) - 1;

		private static TutorialManager instance;

		/// <summary>
		/// Raised with true once every step is completed, with false when progress arrives with
		/// steps still to do.
		/// </summary>
		public event Action<bool> TutorialCompletely;

		/// <summary>
		/// True once the player's progress has arrived.
		/// </summary>
		public bool isDataSet { get; private set; }

		private int completedSteps;
		private int currentStep;

		private TutorialManager()
		{
			currentStep = NO_STEP;
			CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO, CCMafiaServerConnection.StateGame);
			NotificationCenter.Instance.AddListener<GameTutorial>(TutorialManagerNotification.TUTORIAL_START_STEP, StartStepNotificationHandler);
			NotificationCenter.Instance.AddListener<GameTutorial>(TutorialManagerNotification.TUTORIAL_COMPLETE_STEP, CompleteStepNotificationHandler);
			NotificationCenter.Instance.AddListener(TutorialManagerNotification.TUTORIAL_SKIP_ALL, SkipAllNotificationHandler);
		}

		/// <summary>
		/// Null until Create has run.
		/// </summary>
		public static TutorialManager Instance
		{
			get { return instance; }
		}

		public static void Create()
		{
			if (instance == null)
			{
				instance = new TutorialManager();
			}
		}

		/// <summary>
		/// Forgets the progress until the role info arrives again.
		/// </summary>
		public void Clear()
		{
			isDataSet = false;
			completedSteps = 0;
			currentStep = NO_STEP;
		}

		public bool IsStepCompleted(GameTutorial pStep)
		{
			return (completedSteps & (1 << (int)pStep)) != 0;
		}

		/// <summary>
		/// True while a step has started and is not completed.
		/// </summary>
		public bool IsTutorialInProgress()
		{
			return currentStep != NO_STEP;
		}

		/// <summary>
		/// True while pStep is the step running.
		/// </summary>
		public bool IsTutorialInProgress(GameTutorial pStep)
		{
			return currentStep == (int)pStep;
		}

		private void OnMessageReceived_MSG_DBSERVER_ROLEINFO(JALVEDOR.Network.IMessage pMessage)
		{
			MSG_DBSERVER_ROLEINFO msg = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMessage);
			if (msg.UserId != AuthManager.Instance.UserID)
			{
				return;
			}
			completedSteps = msg.Guide;
			isDataSet = true;
			NotificationCenter.Instance.Notify(TutorialManagerNotification.TUTORIAL_PLAYER_DATA_RECEIVED);
			RaiseTutorialCompletely();
		}

		private void StartStepNotificationHandler(GameTutorial pStep)
		{
			currentStep = (int)pStep;
		}

		private void CompleteStepNotificationHandler(GameTutorial pStep)
		{
			if (currentStep == (int)pStep)
			{
				currentStep = NO_STEP;
			}
			SaveProgress(completedSteps | (1 << (int)pStep));
		}

		private void SkipAllNotificationHandler()
		{
			currentStep = NO_STEP;
			SaveProgress(ALL_STEPS);
		}

		/// <summary>
		/// Keeps the new progress and sends it to the server.
		/// </summary>
		private void SaveProgress(int pCompletedSteps)
		{
			completedSteps = pCompletedSteps;
			MSG_REQUEST_UPDATEGUIDE request = MsgFactory.Create<MSG_REQUEST_UPDATEGUIDE>();
			request.UserId = AuthManager.Instance.JalvedorId;
			request.Guide = completedSteps;
			CCMafiaServerConnection.Instance.SendMessage(request);
			if (completedSteps == ALL_STEPS)
			{
				RaiseTutorialCompletely();
			}
		}

		private void RaiseTutorialCompletely()
		{
			if (TutorialCompletely != null)
			{
				TutorialCompletely(completedSteps == ALL_STEPS);
			}
		}
	}
}
