using System.Collections.Generic;

namespace JALVEDOR.Core.Speech
{
	/// <summary>
	/// Which channel each sound effect plays on, read from GameData/Json/SoundFXChannel.json.
	/// Format: one JSON object mapping a sound effect id to its channel number, e.g.
	/// {"GenericError_1": 0, "Battle_Drop_Unit": 1}. A channel plays one sound at a time.
	/// </summary>
	public class SoundFXChannelData
	{
		private Dictionary<string, int> channelSettings;

		public static SoundFXChannelData Deserialize(string pJson)
		{
			SoundFXChannelData aData = new SoundFXChannelData();
			aData.channelSettings = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, int>>(pJson);
			return aData;
		}

		/// <summary>
		/// Sound effect id to channel number.
		/// </summary>
		public Dictionary<string, int> GetChannelSettingList()
		{
			return channelSettings;
		}
	}
}
