/*
 * Runs one HTTP request through Unity's WWW inside a coroutine hosted on a caller-supplied
 * MonoBehaviour and passes the response text to a callback. There are two ways to start a request.
 * One is a parameterized constructor, which starts loading at once. The other is the default
 * constructor followed by one InitData overload, which stores the URL and one callback and starts
 * the matching loader. The request-sending loaders restart a shared timeout timer before yielding
 * on the request. Whichever finishes first, the response or OnTimeout, reports to the stored
 * callback, with an empty string standing for failure. Dispose then stops the timer and drops the
 * host reference.
 */
#region Using Statements

using UnityEngine;
using System.Collections;

#endregion
namespace JALVEDOR.SOP
{


	public class SopJsonObject
	{
		#region Variables_Declaration


		private	string			pJsonUrl = string.Empty;
		private string 			pMessageId = string.Empty;
		
		/// <summary>
		/// Callback for the constructor paths. It receives the object id, the response text or an
		/// empty string, and the message id.
		/// </summary>
		private System.Action< int, string, string> pCallBack;
		private System.Action< string> pCallBackOnlyReturnString;


	

		
		/// <summary>
		/// Each InitData overload fills exactly one of these callback fields, and HandleResponse
		/// fires whichever of them are set.
		/// </summary>
		private System.Action<string,UnityEngine.MonoBehaviour > pCallBackReturnStringWithMono;
		
		
		private System.Action<string,string > pCallBackReturnStringWithString;
		
		
		private	int				pObjectId;
		
		private	string			pJsonString = string.Empty;
		
		private	WWW				pWww;

	

		private	JALVEDOR.Timers.Timer timer;
		
		/// <summary>
		/// Read once, by the field initializer, before the default constructor builds the timer.
		/// The float is passed by value, so changing pTimeOut later leaves the existing timer's
		/// interval as it was.
		/// </summary>
		public float pTimeOut = JALVEDOR.Network.NetworkSettings.PingerResponseWait;
		
		
		
		/// <summary>
		/// Handle of the running loader, kept so HandleResponse can stop exactly this coroutine on
		/// the host.
		/// </summary>
		private System.Collections.IEnumerator IELoading;
		
		private MonoBehaviour m_pMonoBehaviour;

		/// <summary>
		/// Builds the timeout timer and wires it to OnTimeout. The other constructors chain here,
		/// so the timer exists before any loader calls StartTimer.
		/// </summary>
		public SopJsonObject()
		{
			timer = new JALVEDOR.Timers.Timer(pTimeOut);
			timer.Elapsed += new JALVEDOR.Timers.Timer.TimerElapsed(OnTimeout);

		}



		#endregion
		
		#region Encapsulation
	
		public SopJsonObject(string pUrl, byte[] pByte, Hashtable pHashtable, int pId, string messageId, 
		                     System.Action<int, string,  string> pJsonObjectCallBack ,
		                     MonoBehaviour pMonoBehaviour ) : this()
		{
		
		
			m_pMonoBehaviour = pMonoBehaviour;
			pObjectId  = pId;
			pJsonUrl = pUrl;
			pMessageId = messageId;
			pCallBack = pJsonObjectCallBack;
			
			IELoading = Load(pByte, pHashtable);
			
			pMonoBehaviour.StartCoroutine( IELoading);
		}
		
		/// <summary>
		/// Posts the form as soon as the object is built; the result comes back with pId and
		/// messageId so the receiver can match it.
		/// </summary>
		public SopJsonObject(WWWForm form, int pId, string pUrl, string messageId,
		                     System.Action<int, string, string> pJsonObjectCallBack,
		                     MonoBehaviour pMonoBehaviour ) : this()
		{

			m_pMonoBehaviour = pMonoBehaviour;
			pObjectId  = pId;
			pJsonUrl = pUrl;
			pMessageId = messageId;
			pCallBack = pJsonObjectCallBack;
			
			
			IELoading = Load(form);
			
			pMonoBehaviour.StartCoroutine( IELoading);
		}
		
		/// <summary>
		/// Plain GET variant of the constructor above.
		/// </summary>
		public SopJsonObject( int pId, string pUrl, string messageId, System.Action<int, string, string> pJsonObjectCallBack, MonoBehaviour pMonoBehaviour) : this()
		{

			m_pMonoBehaviour = pMonoBehaviour;
			pObjectId  = pId;
			pJsonUrl = pUrl;
			pMessageId = messageId;
			pCallBack = pJsonObjectCallBack;
			
			
			IELoading = Load();
			
			pMonoBehaviour.StartCoroutine( IELoading);
			
		}




		/// <summary>
		/// The timer expired before the request finished. Report failure first, then stop the timer
		/// and drop the host.
		/// </summary>
		void OnTimeout( JALVEDOR.Timers.Timer pTimer)
		{
			HandleResponse();
			
			Dispose();
		}
		
		
		/// <summary>
		/// Stops the loader first, so it cannot also report once the request completes. It then
		/// calls every callback still set with empty strings; the string-echo callback gets an
		/// empty second argument instead of its stored value.
		/// </summary>
		void HandleResponse()
		{
			if(IELoading != null)
			{

				m_pMonoBehaviour.StopCoroutine(IELoading);
			}
			else
			{
				m_pMonoBehaviour.StopAllCoroutines();
			}
			
			

			
			if( pCallBack != null)
			{

				NotifyCallBack(string.Empty);
			}


			if( pCallBackOnlyReturnString != null)
			{
				pCallBackOnlyReturnString(string.Empty);
			}
			
			
			
			
			if( pCallBackReturnStringWithMono != null)
			{
				pCallBackReturnStringWithMono(string.Empty, m_pMonoBehaviour);
			}
			
			if( pCallBackReturnStringWithString != null)
			{
				pCallBackReturnStringWithString(string.Empty, string.Empty);
			}



		}


		/// <summary>
		/// Stop before Start so the countdown begins again from its full interval even when the
		/// timer is already running.
		/// </summary>
		void StartTimer()
		{
			timer.Stop();
			timer.Start();
		}
		
		/// <summary>
		/// Runs at the end of each loader and after a timeout, so no timeout can fire for a request
		/// that has already reported.
		/// </summary>
		public void Dispose()
		{
			timer.Stop();
			

			if(m_pMonoBehaviour != null)
			{
				m_pMonoBehaviour = null;
			}

		}
	
		
		#endregion
		
		#region PublicMethod

		/// <summary>
		/// pReturnString is not sent. It is handed back unchanged as the callback's second
		/// argument, so the caller can tell its requests apart.
		/// </summary>
		public void InitData(string pUrl, string pReturnString , System.Action<string,string > pJsonObjectCallBack, MonoBehaviour pMonoBehaviour)
		{
			m_pMonoBehaviour = pMonoBehaviour;
		
			
			pJsonUrl = pUrl;
			pCallBackReturnStringWithString = pJsonObjectCallBack;


			IELoading = LoadReturnStringWithString(pReturnString);

			pMonoBehaviour.StartCoroutine(IELoading);
		}



		public IEnumerator LoadReturnStringWithString(string pString)
		{
			// Reset data
			

			pWww = new WWW(pJsonUrl);
			
			
			
			StartTimer();
			
			yield return pWww;
			
			// An error and an empty body both reach the caller as an empty string, so callers test
			// with IsNullOrEmpty.
			if( pWww.error != null)
			{
				
				if( pCallBackReturnStringWithString != null)
				{
					pCallBackReturnStringWithString(string.Empty, pString);
					// Cleared after one call so a later HandleResponse cannot deliver a second
					// result.
					pCallBackReturnStringWithString = null;
				}
			}
			else
			{
				pJsonString = pWww.text;
				
				if( pCallBackReturnStringWithString != null)
				{
					pCallBackReturnStringWithString(pJsonString, pString);
					
					pCallBackReturnStringWithString = null;
				}
			}


			pWww.Dispose();
			Dispose();
			
		}






		/// <summary>
		/// Like the GET overloads, but the form is sent as a POST body.
		/// </summary>
		public void InitData(string pUrl, WWWForm form, System.Action<string> pJsonObjectCallBack, MonoBehaviour pMonoBehaviour)
		{
			m_pMonoBehaviour = pMonoBehaviour;
			
			pJsonUrl = pUrl;

			pCallBackOnlyReturnString = pJsonObjectCallBack;
			
			IELoading = LoadFormOnlyReturnString(form);
			
			pMonoBehaviour.StartCoroutine( IELoading);
		}



		

		public IEnumerator LoadFormOnlyReturnString(WWWForm pWwwForm)
		{



			pWww = new WWW(pJsonUrl,pWwwForm);
		
			StartTimer();
			
			yield return pWww;
			
			if( pWww.error != null)
			{

				
				if( pCallBackOnlyReturnString != null)
				{
					pCallBackOnlyReturnString( string.Empty);


					pCallBackOnlyReturnString = null;
				}
				
			}
			else
			{
				pJsonString = pWww.text;
				

				if( pCallBackOnlyReturnString != null)
					{
					pCallBackOnlyReturnString( pJsonString);
					pCallBackOnlyReturnString = null;
					}

				}

			
			pWww.Dispose();
			Dispose();
			
		}





		/// <summary>
		/// The host MonoBehaviour is passed back to the callback alongside the text.
		/// </summary>
		public void InitData(string pUrl, System.Action<string,MonoBehaviour> pJsonObjectCallBack, MonoBehaviour pMonoBehaviour)
		{
			m_pMonoBehaviour = pMonoBehaviour;
			
			pJsonUrl = pUrl;
		
			pCallBackReturnStringWithMono = pJsonObjectCallBack;
			
			IELoading = LoadReturnStringWithMono(pMonoBehaviour);
			
			pMonoBehaviour.StartCoroutine( IELoading);
		}



		public IEnumerator LoadReturnStringWithMono(MonoBehaviour pMonoBehaviour)
		{
			// Reset data
			
			pWww = new WWW(pJsonUrl);
			
			StartTimer();
			
			yield return pWww;
			
			if( pWww.error != null)
			{
				
				if( pCallBackReturnStringWithMono != null)
				{
					
					pCallBackReturnStringWithMono(string.Empty, pMonoBehaviour);
					
					pCallBackReturnStringWithMono = null;
				}
			}
			else
			{
				pJsonString = pWww.text;
				
				if( pCallBackReturnStringWithMono != null)
				{
					
					pCallBackReturnStringWithMono(pJsonString, pMonoBehaviour);
					
					pCallBackReturnStringWithMono = null;
				}
			}

			pWww.Dispose();
			Dispose();
			
		}






		public void InitData(string pUrl, System.Action<string> pJsonObjectCallBack,  MonoBehaviour pMonoBehaviour)
		{
			m_pMonoBehaviour = pMonoBehaviour;

			pJsonUrl = pUrl;
	
			
			
			pCallBackOnlyReturnString = pJsonObjectCallBack;
			
			
			IELoading = LoadOnlyReturnString();
			
			pMonoBehaviour.StartCoroutine( IELoading);
		}

		
		
		public IEnumerator LoadOnlyReturnString()
		{
			// Reset data
			
			pWww = new WWW(pJsonUrl);
			
			StartTimer();
			
			yield return pWww;
			
			if( pWww.error != null)
			{
				
				if( pCallBackOnlyReturnString != null)
				{
					pCallBackOnlyReturnString(string.Empty);
					
					
					pCallBackOnlyReturnString = null;
				}
				
			}
			else
			{
				pJsonString = pWww.text;
				

				if( pCallBackOnlyReturnString != null)
				{
					pCallBackOnlyReturnString(pJsonString);
					pCallBackOnlyReturnString = null;
				}
				
			}

			pWww.Dispose();
			Dispose();
		}
	




		public IEnumerator Load(byte[] pByte, Hashtable pHashtable)
		{
			StartTimer();
			
			Dispose();
			
			yield break;
			
		}
		
		
		/// <summary>
		/// Invokes pCallBack at most once: clearing it makes a later timeout or completion skip the
		/// call.
		/// </summary>
		void NotifyCallBack(string pContext)
		{
			if( pCallBack != null )
			{
				pCallBack(pObjectId, pContext, pMessageId );
				
				pCallBack = null;
				
			}
		}
		
		
		
		/// <summary>
		/// Same flow as Load(): on completion or error, NotifyCallBack receives the text or an
		/// empty string.
		/// </summary>
		public IEnumerator Load(WWWForm pWwwForm)
		{
			// Reset data
			pWww = new WWW(pJsonUrl,pWwwForm);
			StartTimer();
			yield return pWww;
			
			if( pWww.error != null)
			{
				
				NotifyCallBack(string.Empty);
			}
			else
			{
				pJsonString = pWww.text;

				NotifyCallBack(pJsonString);
			
			}

			pWww.Dispose();
			Dispose();
			
		}
		
		
		public IEnumerator Load()
		{
			// Reset data
			pWww = new WWW(pJsonUrl);
			
			
			
			StartTimer();
			
			yield return pWww;
			
			if( pWww.error != null)
			{

				
				NotifyCallBack(string.Empty);
			}
			else
			{
				pJsonString = pWww.text;

				
				NotifyCallBack(pJsonString);
				
			}

			
			pWww.Dispose();
			
			Dispose();
			
		}
		
		#endregion
	}
}
