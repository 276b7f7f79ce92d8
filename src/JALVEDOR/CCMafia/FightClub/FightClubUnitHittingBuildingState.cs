/*
 * Building-attack state for fight club units. ShouldSwitchTargets returns false for any attacker,
 * declining every target switch the base state checks for.
 */
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.StateMachine;


namespace JALVEDOR.CCMafia.FightClub
{
	public class FightClubUnitHittingBuildingState : UnitHittingBuildingState
	{
		public FightClubUnitHittingBuildingState(
			BattleController pController,
			AbstractBattleMobileUnit pMobileUnit,
			StateMachine<int> pMachine) : base(pController, pMobileUnit, pMachine)
		{
		}

		protected override bool ShouldSwitchTargets (AbstractBattleMobileUnit pAttackerUnit)
		{
			return false;
		}
	}
}
