/*
 * Holds battle tuning and debug flags as one instance kept in the DataCenter under
 * BATTLE_SETTINGS. The constructor is private, so Create is the only way to build it. Create
 * stores a new instance only when the container is not yet initialized, so repeated calls leave
 * existing settings alone.
 */
using JALVEDOR.DC;

namespace JALVEDOR.CCMafia.SharedData
{
	public class BattleSettingsData
	{
		public static string BATTLE_SETTINGS = "JALVEDOR.CCMafia.SharedData.BattleSettingsData";
		public bool DoUnitsRetaliate { get; set; }
		public float WallCostCap { get; set; }
		public float HeroPriorityTargetRange { get; set; }
		public bool IsAttackingSoldierInvincible { get; set; }
		public bool IsAttackingHeroInvincible { get; set; }
		public bool IsDefendingSoldierInvincible { get; set; }
		public bool IsDefendingHeroInvincible { get; set; }
		public bool IsDefendingBuildingInvincible { get; set; }
		public bool ShouldLogMobileUnit { get; set; }
		public bool ShouldLogSkillRealTime { get; set; }
		public bool ShouldLogTalentRealTime { get; set; }
		public bool ShouldLogFightClubSetup { get; set; }

		private BattleSettingsData()
		{
			// Only these three get non-default values; every invincibility and logging flag starts
			// false.
			this.DoUnitsRetaliate = true;
			this.WallCostCap = 5f;
			this.HeroPriorityTargetRange = 20f;
		}
		
		static public void Create()
		{
			DataContainer<BattleSettingsData> dataContainer = DataCenter.Instance.GetData<BattleSettingsData>(JALVEDOR.CCMafia.SharedData.BattleSettingsData.BATTLE_SETTINGS);
			if (!dataContainer.IsInitialized)
			{
				BattleSettingsData data = new BattleSettingsData();
				dataContainer.Data = data;
			}
		}
	}

}
