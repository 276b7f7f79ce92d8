/*
 * Unity singleton component that wraps one ServerConnection and routes its events by network
 * state, either the login server or the game server. Connection events fire per-state delegate
 * arrays indexed by NetworkState.Id. Received messages are queued under a lock on the receive
 * thread and dispatched in Update to handlers keyed by state and message type. A ServerPinger is
 * fed every incoming message; when a ping goes unanswered it triggers a disconnect and the
 * disconnect handlers. Awake must run before any register, send or connect call, since it creates
 * the connection, the arrays and the queue.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.Network;
using UnityEngine;

namespace JALVEDOR.CCMafia.Network
{
	public class CCMafiaServerConnection : MonoBehaviour
	{
		#region Constructors

		/// <summary>
		/// Each state's Id doubles as its index into StateArray and into every per-state array
		/// built in Awake, so Ids must stay in the range 0 to NetworkStateCount - 1.
		/// </summary>
		static CCMafiaServerConnection()
		{
			StateArray = new NetworkState[NetworkStateCount];
			StateLogin = new NetworkState("LoginServer", 0);
			StateArray[StateLogin.Id] = StateLogin;
			StateGame = new NetworkState("GameServer", 1);
			StateArray[StateGame.Id] = StateGame;
		}

		#endregion

		#region Public Members

		public delegate void WrapperConnectionDelegate();

		/// <summary>
		/// Equality and hashing use Id only, so two states with the same Id but different names
		/// compare equal. The internal constructor keeps creation inside this assembly.
		/// </summary>
		public class NetworkState
		{
			internal NetworkState(string pName, int pId)
			{
				Name = pName;
				Id = pId;
			}

			public string Name
			{
				get;
				private set;
			}

			public int Id
			{
				get;
				private set;
			}
			
			public override bool Equals(object obj)
			{
				if (obj is NetworkState)
				{
					NetworkState lOtherNetworkState = obj as NetworkState;
					return lOtherNetworkState.Id == this.Id;
				}
				return false;
			}

			public override int GetHashCode()
			{
				return Id;
			}
		}

		public static NetworkState StateLogin
		{
			get;
			private set;
		}

		public static NetworkState StateGame
		{
			get;
			private set;
		}

		public static NetworkState[] StateArray
		{
			get;
			private set;
		}

		/// <summary>
		/// Resolved lazily on first use. It returns null outside play mode. Otherwise it takes an
		/// instance already in the scene or creates a new GameObject for one, and either kind is
		/// marked DontDestroyOnLoad.
		/// </summary>
		public static CCMafiaServerConnection Instance
		{
			get
			{
				if(object.ReferenceEquals(instance,null))
				{
					if(!Application.isPlaying)
					{
						Debug.LogError("Tried accessing CCMafiaServerConnection while not playing the game (e.g. Editor code).  This is bad.");
						return null;
					}

					// search for an existing instance in the scene
					instance = GameObject.FindObjectOfType(typeof(CCMafiaServerConnection)) as CCMafiaServerConnection;

					// Unity's bool conversion treats both a missing and a destroyed object as
					// false.
					if(!instance)
					{
						GameObject lGameObject = new GameObject("_ServerConnection");
						instance = lGameObject.AddComponent<CCMafiaServerConnection>();
						DontDestroyOnLoad(instance.gameObject);
					}
					else
					{
						// An instance found in the scene is kept across scene loads as well.
						DontDestroyOnLoad(instance.gameObject);
					}
				}
				return instance;
			}
		}

		private string ServerIp
		{
			get
			{
				return connection.ServerIp;
			}
		}

		private int ServerPort
		{
			get
			{
				return connection.ServerPort;
			}
		}

		/// <summary>
		/// Builds every piece of per-instance state, so the public methods depend on this having
		/// run.
		/// </summary>
		void Awake()
		{
			IMessageProcessor	processor = new CCMafiaMessageProcessor ();
			connection = new ServerConnection (processor);

			msgReceivedDelegateMap = new Dictionary<Type, Action<IMessage>> [NetworkStateCount];

			OnConnectPerStateDelegate = new WrapperConnectionDelegate[NetworkStateCount];
			OnDisconnectPerStateDelegate = new WrapperConnectionDelegate[NetworkStateCount];
			OnConnectionFailedPerStateDelegate = new WrapperConnectionDelegate[NetworkStateCount];

			// Every slot starts with a shared no-op delegate. Unregistering only removes the
			// caller's delegate, so a slot never becomes null and the callbacks can invoke it
			// without a check.
			WrapperConnectionDelegate lEmptyDelegate = () => {};
			for(int i = 0; i < NetworkStateCount; ++i)
			{
				msgReceivedDelegateMap[i] = new Dictionary<Type, Action<IMessage>>();
				OnConnectPerStateDelegate[i] = lEmptyDelegate;
				OnDisconnectPerStateDelegate[i] = lEmptyDelegate;
				OnConnectionFailedPerStateDelegate[i] = lEmptyDelegate;
			}

			#region Event Callback setup

			// Unlike message handlers, which are deferred to Update, the connect, disconnect and
			// failure handlers are invoked directly inside these callbacks, on whatever thread
			// raises them.
			connection.OnMessageReceived += OnMessageReceivedCallback;
			connection.OnConnectionFailed += OnConnectionFailedCallback;
			connection.OnServerConnected += OnConnectCallback;
			connection.OnServerDisconnected += OnDisconnectedCallback;
			
			#endregion

			serverPinger = new ServerPinger();
			serverPinger.DisconnectionDetectedCallback += OnPingerDisconnectionDetected;

			// This queue is written by the receive thread and drained by Update; it also serves as
			// the lock object for both sides.
			messageQueue = new Queue<MessageQueueEntry>();
			// seqId is static, so this reset is shared by every instance.
			seqId = 1;
		}
		
		/// <summary>
		/// Clears the static reference so Instance does not hand out this object after shutdown.
		/// </summary>
		void OnApplicationQuit()
		{
			if(IsConnected())
			{
				Disconnect();
			}
			instance = null;
		}
		
		#endregion
		
		#region Public Methods

		// this is the exposed Connect function
		// since all data read/write are carried out in the same thread, unless we use locks, there is no way to prevent messed data
		// therefore, the decision made is
		// user (main thread) :: tell low-level to begin connection procedure, and then wait for the callback from the OTHER thread
		// low-level (other thread) :: call the callback given to it when there is a change in the connection status (such as read/write progress/finish, and connection failed/finished)
		public void Connect(string pIpAddress, int pPort, NetworkState pState)
		{
			// on a first step, we have to recompute messages ids
			seqId = 1;

			// connect to the server
			connection.Connect(pIpAddress, pPort, pState);
		}
		
		/// <summary>
		/// The pinger is stopped first so its timers cannot send a ping or report a disconnection
		/// while the socket is being closed.
		/// </summary>
		public void Disconnect()
		{

			StopPingingServer();
			connection.Disconnect();
		}
		
		/// <summary>
		/// Returns false before Awake has created the connection.
		/// </summary>
		public bool IsConnected()
		{
			return (connection != null) && (connection.IsConnected());
		}
		
		public void RegisterOnConnectDelegate(WrapperConnectionDelegate pDelegate, NetworkState pState = null)
		{
			RegisterConnectionDelegate(OnConnectPerStateDelegate, pDelegate, pState);
		}
		
		public void UnregisterOnConnectDelegate(WrapperConnectionDelegate pDelegate)
		{
			UnregisterConnectionDelegate(OnConnectPerStateDelegate, pDelegate);
		}

		public void RegisterOnDisconnectDelegate(WrapperConnectionDelegate pDelegate, NetworkState pState = null)
		{
			RegisterConnectionDelegate(OnDisconnectPerStateDelegate, pDelegate, pState);
		}
		
		public void UnregisterOnDisconnectDelegate(WrapperConnectionDelegate pDelegate)
		{
			UnregisterConnectionDelegate(OnDisconnectPerStateDelegate, pDelegate);
		}
		
		public void RegisterOnConnectionFailedDelegate(WrapperConnectionDelegate pDelegate, NetworkState pState = null)
		{
			RegisterConnectionDelegate(OnConnectionFailedPerStateDelegate, pDelegate, pState);
		}
		
		public void UnregisterOnConnectionFailedDelegate(WrapperConnectionDelegate pDelegate)
		{
			UnregisterConnectionDelegate(OnConnectionFailedPerStateDelegate, pDelegate);
		}
		
		/// <summary>
		/// With a null state the delegate is added to every slot; otherwise it is added only to the
		/// slot at pState.Id.
		/// </summary>
		private void RegisterConnectionDelegate(WrapperConnectionDelegate[] pStoredDelegateArray, WrapperConnectionDelegate pNewDelegate, NetworkState pState)
		{
			if(pState == null)
			{
				for(int i = 0; i < pStoredDelegateArray.Length; ++i)
				{
					pStoredDelegateArray[i] += pNewDelegate;
				}
			}
			else
			{
				pStoredDelegateArray[pState.Id] += pNewDelegate;
			}
		}
		
		/// <summary>
		/// Removal ignores state and runs over all slots. For example, a delegate registered twice
		/// with a null state and then unregistered once still has one copy in each slot, because
		/// multicast removal takes out a single occurrence.
		/// </summary>
		private void UnregisterConnectionDelegate(WrapperConnectionDelegate[] pStoredDelegateArray, WrapperConnectionDelegate pNewDelegate)
		{
			for(int i = 0; i < pStoredDelegateArray.Length; ++i)
			{
				pStoredDelegateArray[i] -= pNewDelegate;
			}
		}
		
		public void StartPingingServer()
		{
			serverPinger.Run();
		}

		private void NotifyDisconnectMessage()
		{
			NC.NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT");
		}

		public void StopPingingServer()
		{
			serverPinger.Stop();
		}
		
		/// <summary>
		/// Runs on the pinger's timer thread while the pinger holds its lock. It only acts if a
		/// state is known and the socket still reports connected. It then fires that state's
		/// disconnect handlers itself and posts the disconnect notification.
		/// </summary>
		private void OnPingerDisconnectionDetected(ServerPinger pPinger)
		{
			if(connection.ConnectionState != null && connection.IsConnected())
			{
				connection.Disconnect();

				NetworkState lNetworkState = connection.ConnectionState as NetworkState;
				OnDisconnectPerStateDelegate[lNetworkState.Id]();

				NotifyDisconnectMessage();
			}
		}
		
		#endregion
		
		#region Delegate Handling
		
		/// <summary>
		/// T is used only as a dictionary key. It must equal the type that MsgRegistry.GetType
		/// returns for the incoming message's type id, or the handler never fires. A null state
		/// registers the handler under both states.
		/// </summary>
		public void RegisterOnMessageReceivedDelegate<T>(Action<IMessage> pDelegate, NetworkState pState = null)
		{
			Type lMessageType = typeof(T);

			if(pState != null)
			{
				RegisterOnMessageReceivedDelegate(pDelegate, lMessageType, pState);
			}
			else
			{
				foreach(NetworkState lNetworkState in StateArray)
				{
					RegisterOnMessageReceivedDelegate(pDelegate, lMessageType, lNetworkState);
				}
			}
		}

		public void RegisterOnGameServer<T>(Action<IMessage> pDelegate)
		{
			Type lMessageType = typeof(T);
			RegisterOnMessageReceivedDelegate(pDelegate, lMessageType, StateGame);
		}
		
		/// <summary>
		/// Adds the handler to any multicast delegate already stored for this state and type,
		/// instead of replacing it.
		/// </summary>
		private void RegisterOnMessageReceivedDelegate(Action<IMessage> pDelegate, Type pDelegateType, NetworkState state)
		{
			Action<IMessage> lRetrievedMsgReceivedDelegate = null;
			if(msgReceivedDelegateMap[state.Id].ContainsKey(pDelegateType))
			{
				lRetrievedMsgReceivedDelegate = msgReceivedDelegateMap[state.Id][pDelegateType];
				lRetrievedMsgReceivedDelegate += pDelegate;
			}
			else
			{
				lRetrievedMsgReceivedDelegate = pDelegate;
			}
			msgReceivedDelegateMap[state.Id][pDelegateType] = lRetrievedMsgReceivedDelegate;
		}
		
		/// <summary>
		/// Removes the handler from every state's map. An entry whose last handler is removed stays
		/// in the map with a null value, which Update skips through its null check.
		/// </summary>
		public void UnregisterOnMessageReceivedDelegate<T>(Action<IMessage> pDelegate)
		{
			Type lMessageType = typeof(T);

			Action<IMessage> lRetrievedMsgReceivedDelegate = null;
			foreach(Dictionary<Type, Action<IMessage>> lDictionary in msgReceivedDelegateMap)
			{
				if(lDictionary.ContainsKey(lMessageType))
				{
					lRetrievedMsgReceivedDelegate = lDictionary[lMessageType];
					lRetrievedMsgReceivedDelegate -= pDelegate;
					lDictionary[lMessageType] = lRetrievedMsgReceivedDelegate;
				}
			}
		}
		
		#endregion
		
		#region Data Sent/Received
		
		public void SendMessage(BaseMsg msg)
		{
			connection.SendMessage(msg);
		}

		/// <summary>
		/// Stamps the current sequence id and then increments it, so the first request after
		/// Connect carries 1, the next carries 2, and so on.
		/// </summary>
		public void SendMessage(BaseRequestMsg msg)
		{
			msg.seqId = seqId++;
			connection.SendMessage(msg);
		}

		// the storage struct for waiting messages
		private struct MessageQueueEntry
		{
			/// <summary>
			/// The state is captured when the message arrives, so dispatch uses the server the
			/// message came from even if the connection state changes before Update runs.
			/// </summary>
			public NetworkState state;
			public IMessage msg;

			public MessageQueueEntry(NetworkState pState, IMessage pMsg)
			{
				state = pState;
				msg = pMsg;
			}
		}

		// this runs under the NetworkStream's thread, called whenever a full message arrives
		// it also triggers the OnMessageReceived event in the serverConnection script
		private void OnMessageReceivedCallback(IMessage pMessage, ServerConnection pConn)
		{
			#region Message Pinger

			// The pinger sees each message before it is queued, so any incoming traffic counts as
			// a sign of life.
			serverPinger.MessageReceived(pMessage);
			
			#endregion
			
			#region Registered Delegates

			NetworkState lState = pConn.ConnectionState as NetworkState;
			lock (messageQueue) {		// do Enqueue inside a lock, this keeps the code safe in multi-threaded environment
				messageQueue.Enqueue(new MessageQueueEntry(lState, pMessage));
			}
			#endregion
		}

		// received messages are dispatched to the registered delegates on the main thread
		private void Update() {
			// The lock is held while the handlers run, so the receive thread blocks on Enqueue
			// until the whole queue has been drained.
			lock (messageQueue) {
				while (messageQueue.Count > 0) {		// loop while we still got something inside, do Dequeue inside a lock

					MessageQueueEntry entry = messageQueue.Dequeue();

					// Looks up handlers by the type registered for the message's numeric type id,
					// not by the runtime type of the message object.
					Type type = MsgRegistry.GetType((ushort)entry.msg.GetTypeId());
					if (msgReceivedDelegateMap[entry.state.Id].ContainsKey(type)) {
						Action<IMessage> action = msgReceivedDelegateMap[entry.state.Id][type];
						if (action != null) {
							action(entry.msg);
						}
					}
				}
			}
		}

		// same as the other OnxxxCallbacks
		private void OnDisconnectedCallback(ServerConnection pConn)
		{
			// Handlers run first, then the pinger stops and the global disconnect notification is
			// posted.
			NetworkState lState = pConn.ConnectionState as NetworkState;
			OnDisconnectPerStateDelegate[lState.Id]();

			StopPingingServer();

			#region Registered Delegates

			NotifyDisconnectMessage();

			#endregion
		}

		// same as the other OnxxxCallbacks
		private void OnConnectionFailedCallback(ServerConnection pConn)
		{
			// A failed connection attempt follows the same path as a disconnect, so listeners of
			// the disconnect notification also hear about failures.
			NetworkState lState = pConn.ConnectionState as NetworkState;
			OnConnectionFailedPerStateDelegate[lState.Id]();

			StopPingingServer();

			#region Registered Delegates

			NotifyDisconnectMessage();

			#endregion
		}

		// same as the other OnxxxCallbacks
		private void OnConnectCallback(ServerConnection pConn)
		{
			NetworkState lState = pConn.ConnectionState as NetworkState;
			OnConnectPerStateDelegate[lState.Id]();
		}
		
		#endregion
		
		#region Private Members

		/// <summary>
		/// Must equal the number of states created in the static constructor, because every
		/// per-state array is sized with it.
		/// </summary>
		private const int NetworkStateCount = 2;

		// field that regulates sequential id for messages
		private static int seqId;

		// store this class' singleton instance
		private static CCMafiaServerConnection instance;

		// variables for connection-related messages
		private WrapperConnectionDelegate[] OnConnectPerStateDelegate;
		private WrapperConnectionDelegate[] OnDisconnectPerStateDelegate;
		private WrapperConnectionDelegate[] OnConnectionFailedPerStateDelegate;

		// helper/internal variables
		private ServerConnection connection;
		private ServerPinger	serverPinger;
		/// <summary>
		/// One dictionary per state, indexed by NetworkState.Id, mapping a message type to its
		/// combined handlers.
		/// </summary>
		private Dictionary<Type, Action<IMessage>>[] msgReceivedDelegateMap;
		private Queue<MessageQueueEntry>	messageQueue;
		
		#endregion
	}
}
