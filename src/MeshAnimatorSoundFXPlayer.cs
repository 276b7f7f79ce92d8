/*
 * Maps mesh animation event names to single sound effect ids and plays the mapped sound through
 * SoundFXManager when an event fires. Awake builds the map and registers the handler for each
 * listed event on the object's MeshAnimatorEvent. With no list assigned, it substitutes a
 * placeholder entry and logs an error message.
 */
using System.Collections.Generic;
using JALVEDOR.CCMafia.Audio;
using UnityEngine;

public class MeshAnimatorSoundFXPlayer : MonoBehaviour
{        
	private MeshAnimatorEvent meshAnimatorEvent = null;
    public MeshAnimatorSoundFXEvent[] eventList = null;
    private Dictionary<string, string> eventToSoundFXMap = null;

    void Awake()
	{
        eventToSoundFXMap = new Dictionary<string, string>();	
		meshAnimatorEvent = GetComponent<MeshAnimatorEvent>();                         
		// The placeholder keeps the loop below working with one entry whose fields are message
		// strings.
		if (eventList == null)
        {                        
            var debugEvent = new MeshAnimatorSoundFXEvent();
            debugEvent.EventName = "No event given!";
            debugEvent.ChannelId = "No Channel ID given!";
            debugEvent.SoundFXId = "No SoundFX ID assigned!";
            eventList = new MeshAnimatorSoundFXEvent[] { debugEvent };
            Debug.Log("MeshAnimatorSoundFXPlayer.Awake() >>> ERROR! no event and No SoundFX Id were assigned!");            
        }

        foreach (var currentEvent in eventList)
        {            
			meshAnimatorEvent.RegisterEventCallback(currentEvent.EventName, MeshAnimatorEventHandler);
            // If an event name repeats, the last entry's sound id wins.
            eventToSoundFXMap[currentEvent.EventName] = currentEvent.SoundFXId;
        }
    }

    public void MeshAnimatorEventHandler(string pEventName,MeshAnimator pAnimator)
	{
        if (eventToSoundFXMap.ContainsKey(pEventName))                      
        {                        
            SoundFXManager.Instance.PlaySoundFX(eventToSoundFXMap[pEventName]);                       
        }
    }
    
    /// <summary>
    /// Returns the array itself. The map is built in Awake, so editing entries afterwards does not
    /// change which sounds play.
    /// </summary>
    public MeshAnimatorSoundFXEvent[] GetEventList()
    {
        return eventList;
    }


    [System.Serializable]
    public class MeshAnimatorSoundFXEvent
    {							
        public string EventName;
        public string ChannelId;
        public string SoundFXId;                
    }

}
