using JALVEDOR.CCMafia.Battle;
using JALVEDOR.StateMachine;
using JALVEDOR.CCMafia.Buildings;
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.FightClub
{
	/// <summary>
	/// Chooses a deployed fight club unit's target when the state is entered; OnProcess and OnExit
	/// do nothing. A dead unit clears its hero list and switches to the dead state. Otherwise the
	/// first living hero wins, then the waypoint if it has not been targeted, then the building.
	/// With no live heroes after InitTargetWaypoint, the first entry targets the waypoint and the
	/// second the building.
	/// </summary>
	public class FightClubUnitDeployedState : BattleState
	{
		public List<FightClubMobileUnit> TargetHeros { get; private set; }
		public Point2D TargetWaypoint { get;  private set; }
		public BattleBuildingEntity TargetBuilding { get; private set; }

		private bool isTargetWaypoint;

		public FightClubUnitDeployedState(
			BattleController pController,
			AbstractBattleMobileUnit pMobileUnit,
			StateMachine<int> pMachine,
			BattleBuildingEntity pTargetBuilding) : base(pController, pMobileUnit, pMachine)
		{
			TargetBuilding = pTargetBuilding;
			TargetHeros = new List<FightClubMobileUnit>();
			isTargetWaypoint = false;
		}

		public override void OnEnter()
		{
			if (!Unit.IsAlive)
			{
				OnUnitDead ();
				return;
			}

			SelectTarget ();
		}

		public override void OnProcess()
		{
		}

		public override void OnExit()
		{
		}

		void SelectTarget()
		{
			if (TargetHeros != null && TargetHeros.Count > 0)
			{
				foreach (FightClubMobileUnit hero in TargetHeros)
				{
					if (hero != null && hero.IsAlive)
					{
						OnMobileUnitTargetSelected (hero);
						// Selecting a hero also sets the flag, so a later entry with no live
						// heroes skips the waypoint and goes to the building.
						isTargetWaypoint = true;
						return;
					}
				}
			}

			if (!isTargetWaypoint)
			{
				OnWaypointTargetSelected (TargetWaypoint);
				isTargetWaypoint = true;
				return;
			}

			OnBuildingTargetSelected (TargetBuilding);
		}

		void OnUnitDead()
		{
			TargetHeros.Clear ();
			Machine.ChangeToState ((int)BattleStateType.STATE_DEAD);
		}

		public void AddTargetHero(FightClubMobileUnit pHero)
		{
			TargetHeros.Add (pHero);
		}

		public void InitTargetWaypoint(Point2D pWaypoint)
		{
			TargetWaypoint = pWaypoint;
			// Resets the flag so the next selection without live heroes targets this waypoint
			// again.
			isTargetWaypoint = false;
		}
	}
}
