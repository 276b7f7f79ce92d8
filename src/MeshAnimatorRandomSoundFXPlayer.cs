/*
 * Plays a randomly chosen sound effect when a mesh animation event fires. Awake registers one
 * handler per configured event name on the required MeshAnimatorEvent. It also copies that event's
 * sound ids into a list keyed by the name. The handler picks one id uniformly from the event's
 * list and sends it to SoundFXManager.
 */
using System.Collections.Generic;
using JALVEDOR.CCMafia.Audio;
using UnityEngine;
using Random = System.Random;

[RequireComponent(typeof(MeshAnimatorEvent))]
public class MeshAnimatorRandomSoundFXPlayer : MonoBehaviour
{
    private MeshAnimatorEvent meshAnimatorEvent = null;
    public MeshAnimatorSoundFXEvent[] eventList;

    // Map used to map an event name to a collection of sound fx to choose from
    private Dictionary<string, List<string>> eventToSoundFXMap = null;

    private Random radomIndexGenerator = null;
    
    void Awake()
    {
        eventToSoundFXMap = new Dictionary<string, List<string>>();
        meshAnimatorEvent = GetComponent<MeshAnimatorEvent>();
        radomIndexGenerator = new Random();

        foreach (var currentEvent in eventList)
        {
            meshAnimatorEvent.RegisterEventCallback(currentEvent.EventName, MeshAnimatorEventHandler);
            var optionalSoundFXList = new List<string>();
            foreach (var currentSoundFXId in currentEvent.OptionalSoundFXId)
            {
                optionalSoundFXList.Add(currentSoundFXId);
            }                       
            // If two entries share an event name, the later entry's list replaces the earlier one.
            eventToSoundFXMap[currentEvent.EventName] = optionalSoundFXList;
        }
    }

    public void MeshAnimatorEventHandler(string pEventName,MeshAnimator pAnimator)
    {
        if (eventToSoundFXMap.ContainsKey(pEventName))
        {
            // Get list of optional sounds
            var optionalSounds = eventToSoundFXMap[pEventName];

            // Get SoundFX to Play by index

            int soundIndex = optionalSounds.Count;
            // Next(0, n) returns 0 through n-1; with three sounds, the index is 0, 1 or 2.
            int radomIndex = radomIndexGenerator.Next(0, soundIndex);
            var soundToPlay = optionalSounds[radomIndex];            
            SoundFXManager.Instance.PlaySoundFX(soundToPlay);                       
        }
    }

    [System.Serializable]
    public class MeshAnimatorSoundFXEvent
    {
        public string EventName;
        public string[] OptionalSoundFXId;        
    }

}
