/*
 * Runs an action on a new background thread, and when it finishes without throwing, hands the
 * completion callback to a shared dispatcher, which later invokes it with this object and its
 * Data.
 */
using System;
using System.Threading;

using UnityEngine;

namespace JALVEDOR.Util
{
	public class AsynchronousDelegate
	{
		private Thread threadObject;
		private Action asynchronousAction;
		private Action<AsynchronousDelegate> callbackAction;

		private AsynchronousDelegateCallbackDispatcher dispatcher;

		public AsynchronousDelegate(Action pAsync, Action<AsynchronousDelegate> pMainCallback, object pData = null)
		{
			asynchronousAction = pAsync;
			callbackAction = pMainCallback;
			threadObject = new Thread(ThreadMethod);
			dispatcher = AsynchronousDelegateCallbackDispatcher.Instance;
			Data = pData;
		}

		public object Data
		{
			get; private set;
		}

		public void Start()
		{
			threadObject.Start();
		}

		private void ThreadMethod()
		{
			try
			{
	            asynchronousAction();
	            // If the action throws, no callback is queued and the exception is only logged.
	            dispatcher.AddCallback(() =>
				{
	                callbackAction(this);
	            });
			}
			catch(System.Exception e)
			{
				Debug.LogError("Error on AsynchronousDelegate!");
				Debug.LogException(e);
			}
		}
	}
}
