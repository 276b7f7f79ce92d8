/*
 * Plays a sound effect for a building input trigger. PlaySoundForEvent finds the inspector-set
 * entry whose Trigger matches and passes its SoundFXId to SoundFXManager. Unmatched triggers play
 * nothing.
 */
using System;
using JALVEDOR.CCMafia.Audio;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.UI;
using UnityEngine;

[ExecuteInEditMode]
public class BuildingSoundFXPlayer : MonoBehaviour
{
    public System.Collections.Generic.List<BuildingInputSoundFXEvent> soundEvents;

    public void PlaySoundForEvent(BuildingInputTrigger pTrigger)
    {
        // Find returns the first match, so any later entry with the same trigger is never used.
        BuildingInputSoundFXEvent searchResult = soundEvents.Find(t => t.Trigger == pTrigger);
        if (searchResult != null) 
        {            
            SoundFXManager.Instance.PlaySoundFX(searchResult.SoundFXId);                            
        }            
    }        
}

[Serializable]
public class BuildingInputSoundFXEvent
{
    public BuildingInputTrigger Trigger;
    public string SoundFXId;
}
