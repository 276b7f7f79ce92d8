// Stand-in for the game's servers: what the game server keeps of one hero.

namespace Server
{
	/// <summary>
	/// One hired hero.
	/// </summary>
	public class HeroState
	{
		public int IndexId;
		public int HeroId;
		public uint Exp;
		public uint SkillExp;
		public int TalentId;
		/// <summary>
		/// A rolled talent waiting for the player to keep it; 0 for none.
		/// </summary>
		public int NewTalentId;
		/// <summary>
		/// Server time in seconds when a fallen hero is back; 0 when alive.
		/// </summary>
		public long DeathEnd;
	}
}
