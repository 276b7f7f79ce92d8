/*
 * A moving-to-building state that gives priority to a list of hero targets. On each process tick
 * it selects the first non-null, living hero in insertion order as target. Only when no hero
 * qualifies does it fall back to the base state's processing.
 */
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.StateMachine;

using System.Collections.Generic;

namespace JALVEDOR.CCMafia.FightClub
{
	public class FightClubMovingToBuildingState : UnitMovingToBuildingState
	{
		public List<FightClubMobileUnit> TargetHeros { get; private set; }

		public FightClubMovingToBuildingState(
			BattleController pController,
			AbstractBattleMobileUnit pMobileUnit,
			StateMachine<int> pMachine) : base(pController, pMobileUnit, pMachine)
		{
			TargetHeros = new List<FightClubMobileUnit>();
		}

		public void AddTargetHero(FightClubMobileUnit pHero)
		{
			TargetHeros.Add(pHero);
		}

		public override void OnProcess()
		{
			if (TargetHeros != null && TargetHeros.Count > 0)
			{
				foreach (FightClubMobileUnit hero in TargetHeros)
				{
					if (hero != null && hero.IsAlive)
					{
						OnMobileUnitTargetSelected (hero);
						return;
					}
				}
			}

			base.OnProcess ();
		}
	}
}
