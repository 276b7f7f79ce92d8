/*
 * Liveness watchdog built on two System.Timers timers. After Run, the repeating chill timer sends
 * a ping every PingerInterval seconds, and the one-shot response timer then waits
 * PingerResponseWait seconds. A message passed to MessageReceived restarts the chill timer and
 * cancels the wait. If the wait runs out first, both timers stop, the state becomes Disconnected
 * and DisconnectionDetectedCallback fires. Timer events arrive on thread-pool threads, so every
 * state change goes through one lock.
 */
using System;
using System.Timers;
using JALVEDOR.Network;
using UnityEngine;
using JALVEDOR.CCMafia;
using JALVEDOR.CCMafia.Network;

namespace JALVEDOR.CCMafia.Network
{
	public class ServerPinger
	{
		// internal state
		private enum InternalState
		{
			Invalid,
			Chilling,
			WaitingResponse,
			Disconnected,
		};
		private InternalState state;
		
		#region Delegate
		
		/// <summary>
		/// Starts with a no-op handler so it can be invoked without a null check.
		/// </summary>
		public event DisconnectionDetectedDelegate DisconnectionDetectedCallback = (ServerPinger pPinger) => {};
		public delegate void DisconnectionDetectedDelegate(ServerPinger pPinger);
		
		public Action<IMessage> SendMessageDelegate
		{
			get;
			set;
		}
		
		#endregion
		
		private Timer chillTimer;
		private Timer waitingReponseTimer;
		
		private System.Object mutexObj = new System.Object();		// use a separate lock for internal state

		public ServerPinger()
		{
			state = InternalState.Invalid;
			
			// The settings are in seconds, and Timer takes milliseconds.
			chillTimer = new Timer(NetworkSettings.PingerInterval * 1000.0f);
			waitingReponseTimer = new Timer(NetworkSettings.PingerResponseWait * 1000.0f);
			
			chillTimer.Stop();
			waitingReponseTimer.Stop();
			
			chillTimer.AutoReset = true;
			waitingReponseTimer.AutoReset = false;
			
			chillTimer.Elapsed += OnTimedEvent;
			waitingReponseTimer.Elapsed += OnTimedEvent;
		}
		
		public void Run()
		{
			lock(mutexObj)
			{
				state = InternalState.Chilling;
				chillTimer.Start();
			}
		}
		
		public void Stop()
		{
			lock(mutexObj)
			{
				state = InternalState.Invalid;
				HaltTimers ();
			}
		}
		
		public void MessageReceived(IMessage pMessage)
		{
			// when a message is received, update chilltimer
			// do not pass off execution for "waiting response"
			lock(mutexObj)
			{
				// Messages are ignored while Invalid or Disconnected, so after a detected
				// disconnection only Run restarts pinging.
				if(state != InternalState.Invalid && state != InternalState.Disconnected)
				{
					chillTimer.Stop();
					chillTimer.Start();
					
					waitingReponseTimer.Stop();
					state = InternalState.Chilling;
				}
			}
		}
		
		private void HaltTimers()
		{
			chillTimer.Stop();
			waitingReponseTimer.Stop();
		}
		
		private void OnTimedEvent(System.Object source, ElapsedEventArgs e)
		{
			lock(mutexObj)
			{
				switch (state) 
				{
					case InternalState.Chilling:
						// The chill timer keeps ticking during a wait because AutoReset is true.
						// This check ensures that only a chill tick sends a ping, and the state
						// switch ignores chill ticks while waiting.
						if(source == chillTimer)
						{
							// send ping, and transition to "waiting response" state
							SendPingMessage();
							
							// the callback for chilltimer is terminated here
							waitingReponseTimer.Start();
							state = InternalState.WaitingResponse;
						}
						break;
					
					case InternalState.WaitingResponse:
						if(source == waitingReponseTimer)
						{
							// believes to be disconnected, disconnect and callback
							
							HaltTimers();
							state = InternalState.Disconnected;
							
							// Called while mutexObj is still held on the timer thread, so the
							// handler runs inside the pinger's lock.
							DisconnectionDetectedCallback(this);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Sends through the connection singleton. Being virtual, it lets a subclass change what a
		/// ping is.
		/// </summary>
		protected virtual void SendPingMessage()
		{
			MSG_REQUEST_ACTIVE lActiveMessage = new MSG_REQUEST_ACTIVE();
			JALVEDOR.CCMafia.Network.CCMafiaServerConnection.Instance.SendMessage(lActiveMessage);
		}
	}
}
