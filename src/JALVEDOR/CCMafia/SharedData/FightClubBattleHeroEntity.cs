/*
 * One hero slot in the fight-club battle UI, tracking selection, deployment and position. The
 * constructor leaves HeroId, SkillLevel, TalentId and Quality at their type defaults.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.SharedData
{
	public class FightClubBattleHeroEntity
	{
		public int Id;
		public int HeroId;
		public string Icon;
		public int Level;
		public bool Selected;
		public int Position;
		public bool Deployed;
		public int SkillLevel;
		public int TalentId;
		public string Name;
		public int PositionIndex;
		public HeroQuality Quality;

		public FightClubBattleHeroEntity()
		{
			this.PositionIndex = 0;
			this.Name = string.Empty;
			this.Deployed = false;
			this.Position = 0;
			this.Id = 0;
			this.Icon = string.Empty;
			this.Level = 0;
			this.Selected = false;


		}
	}
}
