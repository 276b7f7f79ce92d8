/*
 * Holds an inspector-filled table from Music ids to clips. GetClip scans it in order and returns
 * the first match, or null.
 */
namespace JALVEDOR.CCMafia.Audio {
	using System;
	using UnityEngine;
	
	public class MusicDataSet : MonoBehaviour {
		public MusicData[] musicArray;
		
		public AudioClip GetClip(Music pMusicId) {
			
			foreach (MusicData musicData in musicArray) {
				if (musicData.musicId == pMusicId)
					return musicData.musicClip;
			}
			
			return null;
		}
		
		[Serializable]
		public class MusicData {
			public Music musicId;
			public AudioClip musicClip;
		}
	}
}
