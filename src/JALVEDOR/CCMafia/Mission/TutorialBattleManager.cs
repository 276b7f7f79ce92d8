/*
 * Uses the mission battle flow unchanged, except that its army manager is a
 * TutorialAttackingArmyManager and placing a hero sends no server request. The two killed-unit
 * overrides only pass their arguments on to the base handlers.
 */
using JALVEDOR.CCMafia.Battle;

namespace JALVEDOR.CCMafia.Mission
{
	public class TutorialBattleManager : MissionBattleManager
	{
		
		public TutorialBattleManager(UnityEngine.GameObject pParent) : base(pParent)
		{
		}
		
		protected override JALVEDOR.CCMafia.Battle.PlayerAttackingArmyManager GetAttackingArmyManager(BattleController pBattleController)
		{
			// Reached from the base constructor through the virtual factory.
			return new TutorialAttackingArmyManager(pBattleController);
		}

        /// <summary>
        /// HeroSpawned stays subscribed, but no BATTLELAYHERO request is sent.
        /// </summary>
        protected override void LayHeroEventHandler(int pServerIndexId, int pHeroId, int pHeroLevel, int pSkillLevel, int pBaseId)
        {
            //do nothing here.
        }

        protected override void AttackingHeroKilledEventHandler(int pServerIndexId, int pHeroId, int pHeroLevel, int pSkillLevel, int pBaseId)
        {
            base.AttackingHeroKilledEventHandler(pServerIndexId, pHeroId, pHeroLevel, pSkillLevel, pBaseId);
        }

        protected override void AttackingSoldierKilledEventHandler(int pSoldierId, int pSoldierLevel, int pArmyCampBaseId)
        {
            base.AttackingSoldierKilledEventHandler(pSoldierId, pSoldierLevel, pArmyCampBaseId);
        }
	}
}
