/*
 * Holds sound-effect channel settings deserialized from JSON. LoadFromJSON must run before
 * GetAllChannels, because until then soundFXChannelData is null.
 */
using System.Collections.Generic;
using JALVEDOR.Core.Speech;
using UnityEngine;
namespace JALVEDOR.CCMafia.Data
{
    /// <summary>
    /// Bag for holding sound effect channel data
    /// </summary>
    public class SoundFXChannelDataBag
    {
        public SoundFXChannelData        soundFXChannelData;

        public void LoadFromJSON(string pJson)
        {
            soundFXChannelData = SoundFXChannelData.Deserialize(pJson);
        }

        public Dictionary<string,int> GetAllChannels()
        {
            // Returns whatever the deserialized data builds, as a map from channel name to integer
            // setting.
            Dictionary<string, int> channel_list = soundFXChannelData.GetChannelSettingList();
         	return channel_list;
        }
    }
}
