/*
 * Loads event-carnival data from the server into a shared EventCarnivalData container. The
 * constructor registers the container with DataCenter. InitData starts the request on a
 * caller-supplied MonoBehaviour, which the request hands back to OnRequestCallback. An empty reply
 * retries with the next URL index. A non-empty reply is parsed into the event-open flag and a list
 * of event items, each with type text, button text and an icon name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using UnityEngine;
using JALVEDOR.CCMafia.UI;

namespace JALVEDOR.SOP
{
    public class SopEventCarnivalManager
    {
        private DataContainer<EventCarnivalData> sharedDataContainer;
        /// <summary>
        /// Index passed to getEventCarnivalUrl. It starts at 0 and rises by one after each empty
        /// reply, up to 3.
        /// </summary>
        private int LoadEventUrlIndex;
        
        private SopJsonObject pSopJsonObject;
        public SopEventCarnivalManager()
        {
            LoadEventUrlIndex = 0;
            EventCarnivalData cache = new EventCarnivalData();
            this.sharedDataContainer = DataCenter.Instance.CreateData<EventCarnivalData>("JALVEDOR.SharedData.EventCarnivalData", cache);
        }

        public void InitData(MonoBehaviour pMonoBehaviour)
        {
           // The MonoBehaviour runs the coroutine and is passed on to the request, so retries can
           // start from the callback.
           pMonoBehaviour.StartCoroutine(this.LoadEventCarnivalData(pMonoBehaviour));
        }

        /// <summary>
        /// Only creates the request and ends at once. The reply arrives later through
        /// OnRequestCallback.
        /// </summary>
        private IEnumerator LoadEventCarnivalData(MonoBehaviour pMonoBehaviour)
        {
            string pUrl = SopUrlHelper.getInstance().getEventCarnivalUrl(LoadEventUrlIndex);
            pSopJsonObject = new SopJsonObject();
            pSopJsonObject.InitData(pUrl, new System.Action<string, MonoBehaviour>(OnRequestCallback), pMonoBehaviour);
            yield break;
        }

        private void DebugLog(string str)
        {
            SopDebugLog.Log(str);
        }

        private void OnRequestCallback(string pJsonString, MonoBehaviour pMonoBehaviour)
        {
            // An empty reply moves to the next URL. Indices 0, 1, 2 and 3 are tried, so there are
            // at most four attempts; after index 3 fails, nothing more is requested.
            if (string.IsNullOrEmpty(pJsonString))
            {
                if (LoadEventUrlIndex >= 3)
                {
                    return;
                }
                LoadEventUrlIndex++;

                // When the host has been destroyed (Unity's null comparison is true), no retry is
                // made.
                if (pMonoBehaviour != null)
                {
                    pMonoBehaviour.StartCoroutine(this.LoadEventCarnivalData(pMonoBehaviour));
                }
                return;
            }
            this.HandleEventCarnivalData(pJsonString);

        }

        private void HandleEventCarnivalData(string pString)
        {
            // Nothing is parsed when the shared container holds no data object.
            if (this.sharedDataContainer.Data == null)
            {
                return;
            }
            DebugLog("GetEventData:"+ pString);

            // Any exception in parsing, such as a cast on an unexpected JSON shape, marks the
            // event closed. Items added before the failure stay in the container.
            try {
                Hashtable jsonDecode = (Hashtable)MiniJSON.jsonDecode (pString);
	            if(jsonDecode.Contains("isOpen"))
	            {
		            // Open only when the string is exactly "1". The value goes both to the shared
		            // data and to SopGameProperty.
		            bool isOpen = string.Equals ((string)jsonDecode ["isOpen"], "1");
		            this.sharedDataContainer.Data.SetEventIsOpen (isOpen);
		            SopGameProperty.Instance.SetEventIsOpen(isOpen);
	            }
                

	            // Each entry is appended to the container. Nothing here clears earlier items
	            // first.
	            if(jsonDecode.Contains("ActivityReport"))
	            {
		            ArrayList veventRoot = (ArrayList)jsonDecode["ActivityReport"];
		            if(veventRoot != null)
		            {
			            Hashtable item =null;
			            for(int i=0; i<veventRoot.Count;i++)
			            {
			  	            item = (Hashtable)veventRoot[i];
			                EventCarnivalItemData newSopEventData = new EventCarnivalItemData();
			                newSopEventData.Name = (string)item["Name"];
			                newSopEventData.Comment = (string)item["Comment"];
			                newSopEventData.EventTime = (string)item["Time"];
			                newSopEventData.RewardComment = (string)item["RewardComment"];
			                newSopEventData.TaskId = (string)item["TaskID"];
			                newSopEventData.ImageIcon = (string)item["ImageIcon"];
			                newSopEventData.SmallIcon = (string)item["SmallIcon"];
			                newSopEventData.Url = (string)item["Url"];
			                newSopEventData.Remark = (string)item["Remark"];
			                //2015/03/30 added new requirements, when smallicon = 1, to add content for Event Type.
			                if(newSopEventData.SmallIcon == "1")
			                {
			                    newSopEventData.EventTypeComment = TextHelper.GetText(1875);//in progress
			        	    }
			                else if(newSopEventData.SmallIcon == "2")
			                {
			                    newSopEventData.EventTypeComment = TextHelper.GetText(1876);//future
			        	    }
			                else if(newSopEventData.SmallIcon == "3")
			                {
			                    newSopEventData.EventTypeComment = TextHelper.GetText(1877);//permanent
			        	    }
			                else
			                {
			                    newSopEventData.EventTypeComment = string.Empty;
			                }
			                
			                // TaskID "1" and "2" set both a button text and the Shop or Web type.
			                // "0" and unknown ids become Normal with no button text set.
			                if(newSopEventData.TaskId == "0")
			                {
			      	            newSopEventData.Type = EventTaskType.Normal;
			                }
			                else if(newSopEventData.TaskId == "1")
			                {
			                    newSopEventData.ButtonComment = TextHelper.GetText(1878);//"Shop";
			      	            newSopEventData.Type = EventTaskType.Shop;
			                }
			                else if(newSopEventData.TaskId == "2")
			                {
			                    newSopEventData.ButtonComment = TextHelper.GetText(1879);//"Open";
			      	            newSopEventData.Type = EventTaskType.Web;
			                }
			                else
			                {
			      	            newSopEventData.Type = EventTaskType.Normal;
			                }
			                               
			                
			                // The icon index from the server is replaced by a sprite name before
			                // the item is stored.
			                newSopEventData.ImageIcon = GetEventTitleImage(newSopEventData.ImageIcon);      

			                this.sharedDataContainer.Data.AddEventCarnivalData(newSopEventData);
			            
			            }
			        }
                }
            }
            catch (Exception pException)
            {			
                this.sharedDataContainer.Data.SetEventIsOpen(false);
                DebugLog("[sopevent] Get error!!!" + pException.Message);

            }

        }

        /// <summary>
        /// Maps an icon index to a sprite name. Every case yields an empty string, which the check
        /// below replaces, so each input currently ends as "icon_event".
        /// </summary>
        private string GetEventTitleImage(string pIndex)
        {
            string ret = string.Empty;
            switch (pIndex)
            {
			case "1":
				ret = "";
				break; 
			case "2":
				ret = "";
				break; 
			case "3":
				ret = "";
				break; 
			case "4":
				ret = "";
				break; 
			case "5":
				ret = "";
				break; 
			default:
				ret = "";
				break; 
			}
            if (ret == string.Empty)
            {
            	ret = "icon_event";
            }
            return ret;
        }
    }
}
