/*
 * Keeps a single MonoBehaviour that hosts SopJsonObject request coroutines and turns each finished
 * request into a NotificationCenter message. Each AddUrlAndLoad call takes the next integer id,
 * builds a SopJsonObject with this helper as host, and stores it in a table under that id so it
 * stays referenced while in flight. When the request reports back through OnDeleteUrlObject, the
 * entry is removed. The response text, or an empty string on failure or timeout, is then sent
 * under the caller's message id.
 */
using UnityEngine;
using System.Collections;

namespace JALVEDOR.SOP
{
	public class SopLoadJsonHelper : MonoBehaviour {

		/// <summary>
		/// Created lazily by getInstance or InitObject, whichever runs first; later calls to either
		/// reuse it.
		/// </summary>
		static SopLoadJsonHelper instance = null;
		


		Hashtable hashtableObject;

		/// <summary>
		/// Pre-incremented before each use, so the first request gets id 1 and ids stay unique
		/// within a run.
		/// </summary>
		int pObjectId = 0;
		
	
		
		public static SopLoadJsonHelper getInstance()
		{
			
			if(instance == null)
			{
				GameObject o = new GameObject("_SopLoadJsonHelper");
				instance = o.AddComponent<SopLoadJsonHelper>();
				instance.Init();
			}
			return instance;
		}
		
		
		/// <summary>
		/// Attaches the helper to an existing GameObject instead of a new one; this does nothing
		/// once an instance exists.
		/// </summary>
		public static void InitObject(GameObject pGameObject)
		{
			
			
			if(instance == null)
			{
				instance = pGameObject.AddComponent<SopLoadJsonHelper>();
				instance.Init();
			}
			

		}
		
		/// Init this helper.
		void Init ()
		{

			pObjectId = 0;
			
			hashtableObject = new Hashtable();
			
			
			hashtableObject.Clear();

		}





		/// Raises the receive message event.
		void NotifyMessage (string pId, string pContext)
		{
			NC.NotificationCenter.Instance.Notify<string>(pId, pContext);
		}
		
		
		void OnDeleteUrlObject(int pId, string pJsonString, string pMessageId)
		{

			// The Contains check makes removal harmless for an id that is not, or no longer, in
			// the table.
			if(hashtableObject.Contains(pId) == true)
			{
				hashtableObject.Remove(pId);
			}

			NotifyMessage(pMessageId, pJsonString);
			
		}
		
		
		public void AddUrlAndLoad(string pUrl, byte[] pByte, Hashtable pHashtable,string pMessageId)
		{
			OnAddUrl(pUrl, pByte,  pHashtable,  pMessageId);
		}
		
		
		
		void OnAddUrl(string pUrl, byte[] pByte, Hashtable pHashtable, string pMessageId)
		{
			// The SopJsonObject constructor starts its coroutine before the Add below runs.
			pObjectId++;

			SopJsonObject pJsonObject = new SopJsonObject(pUrl, pByte,   pHashtable,  pObjectId, pMessageId, 
			                                              			OnDeleteUrlObject, 
			                                              			this);

			hashtableObject.Add(pObjectId, pJsonObject);

		}
		
		
		
		void OnAddUrl(string pUrl,  string pMessageId)
		{
			pObjectId++;

			
			SopJsonObject pJsonObject = new SopJsonObject(pObjectId, pUrl, pMessageId, 
			                                              OnDeleteUrlObject, this);
			
			hashtableObject.Add(pObjectId, pJsonObject);
		}




		void OnAddUrl(string pUrl,  string pMessageId, WWWForm pWwwForm)
		{
			pObjectId++;

			SopJsonObject pJsonObject = new SopJsonObject(pWwwForm, pObjectId, pUrl, pMessageId, 
			                                              OnDeleteUrlObject , this);
			                                              
			
			hashtableObject.Add(pObjectId, pJsonObject);
		}
		
		
		
		
		public void AddUrlAndLoad(string pUrl, string pMsgId)
		{
			OnAddUrl(pUrl, pMsgId);
		}
		
		public void AddUrlAndLoad(string pUrl, string pMsgId, WWWForm pWwwForm)
		{

			OnAddUrl(pUrl, pMsgId, pWwwForm);
		}

	}
}
