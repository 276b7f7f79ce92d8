/*
 * Serializable setting that pairs a battle sound channel with a playback limit and its sound
 * effect prefab.
 */
using System;
using JALVEDOR.CCMafia.Data;
using UnityEngine;


namespace JALVEDOR.CCMafia.Audio
{
    [Serializable]
    public class SoundEffectsChannelSetting
    {
        public BattleSoundEffectsChannel audioChannel;        
        public int maxSoundEffectsCanPlay;
        public GameObject soundEffectsPrefab;        
    }
}
