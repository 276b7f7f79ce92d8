/*
 * One opponent on the fight-club enemy list, found by UserId through FightClubData.GetEnemyEntity.
 * The constructor sizes HeroData to MAX_RACINGHERONUM slots, each at its default value until
 * filled.
 */
namespace JALVEDOR.CCMafia.SharedData
{
	public class RacingEnemyEntity
	{
		public int ServerIndexId{ get; set; }
		public int EnemyId{ get; set; }
		public string IconS{ get; set; }
		public string IconA{ get; set; }

		public long UserId;                       // 玩家userId
		public uint BattlePower;                  // 战斗力
		public uint RankId;                       // 排名
		public int HeadHeroId;
		public byte HeroLen;                       // 玩家英雄个数
		public byte BuildingLevel;
		public string Name;                       // 玩家昵称
		

		public MSG_RacingHeroInfo[] HeroData;

		public RacingEnemyEntity()
		{
			this.HeroData = new MSG_RacingHeroInfo[FightClubData.MAX_RACINGHERONUM];

		}
	}

}
