/*
 * Tests battle rules in the booted game. Battle sets up a BattleController with one altar at tile
 * (40,40) and waits for the altar's scene object. It then starts the battle, deploys one thug on
 * row 40 at the given column, and waits until the manager can find it. Altar and thug go to the
 * test body, and the finally block disposes the battle and destroys its parent even when an assert
 * fails. The tests follow the thug's states, check damage both ways against the attack-ratio
 * table, and check that a shot lands on the unit it was fired at.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.NC;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>A battle as BattleManager sets it up: a hero altar on the ground and an attacking
	/// thug (soldier 1) deployed west of it.</summary>
	public class BattleRuleTests
	{
		const int ALTAR = 2;
		const int THUG = 1;

		static void Battle(int pDeployX, Action<BattleController, BattleBuildingEntity, BattleSoldierMobileUnit> pRun)
		{
			Boot.Game();
			GameObject parent = new GameObject("Battle");
			BattleController battle = new BattleController(parent);
			try
			{
				battle.BuildingManager.AddBuilding(ALTAR, 1, 1, 0, 40, 40);
				BattleBuildingEntity altar = (BattleBuildingEntity)battle.BuildingManager.GetRegisteredBuildingEntity(1);
				// The altar is in the scene before StartBattle, so the battle begins with its
				// target present.
				Frames.Until(() => altar.SceneObject != null);
				battle.StartBattle();
				Point2D deployed = new Point2D(pDeployX, 40);
				battle.MobileUnitManager.AddAttackerSoldier(deployed, THUG, 1, 0);
				float distance;
				// Deployment is not immediate, so the soldier nearest the drop tile is polled
				// until one exists; the next line fetches it again to cast and pass on.
				Frames.Until(() => battle.MobileUnitManager.GetClosestAttackerSoldier(deployed, UnitType.Any, out distance) != null);
				pRun(battle, altar, (BattleSoldierMobileUnit)battle.MobileUnitManager.GetClosestAttackerSoldier(deployed, UnitType.Any, out distance));
			}
			finally
			{
				// Runs even when the body throws, so a failed test does not leave its battle or
				// objects behind.
				battle.Dispose();
				UnityEngine.Object.Destroy(parent);
			}
		}

		[Fact]
		public void ASoldierGoesFromDeployedToMovingToHittingItsTargetAndToDeadOnceKilled()
		{
			Battle(37, (battle, altar, thug) =>
			{
				// The list is seeded with the current state because EnteringState only reports
				// later entries; states[0] is therefore the deployed state.
				List<Type> states = new List<Type> { thug.StateMachine.CurrentState.GetType() };
				thug.StateMachine.EnteringState += pState => states.Add(pState.GetType());
				int killed = 0;
				battle.MobileUnitManager.AttackingSoldierKilled += (pSoldierId, pLevel, pCamp) => killed = pSoldierId;
				Point2D start = thug.CurrentPosition;

				// A drop in the altar's health is the sign that the thug has reached it and
				// struck.
				Frames.Until(() => altar.CurrentHealth < altar.MaxHealth);

				Assert.NotEqual(start, thug.CurrentPosition);
				Assert.Equal(new[] { typeof(AttackingSoldierDeployedState), typeof(UnitMovingToBuildingState), typeof(UnitHittingBuildingState) }, states);

				NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.BattleSettings.KILL_ATTACKING_SOLDIERS");
				Frames.Until(() => thug.StateMachine.CurrentState is UnitDeadState);

				Assert.False(thug.IsAlive);
				// GetRange(3, ...) skips the deployed, moving and hitting entries and checks only
				// what followed the kill notice: dying, then dead.
				Assert.Equal(new[] { typeof(UnitDyingState), typeof(UnitDeadState) }, states.GetRange(3, states.Count - 3));
				// The killed handler receives the soldier id, which for the thug is 1.
				Assert.Equal(THUG, killed);
			});
		}

		[Fact]
		public void AHitTakesTheAttackTimesTheRatioOfTheAttackTypeAgainstTheDefenseType()
		{
			Battle(39, (battle, altar, thug) =>
			{
				AttackRatioTable table = GameData.Instance.AttackRatio;
				DefenseType armor = ((DefendableBuildingLevelData)GameData.Instance.BuildingData.GetBuildingLevelData(ALTAR, 1)).Defense.Type;

				Frames.Until(() => altar.CurrentHealth < altar.MaxHealth);

				// The wait ends at the first health drop, so the gap is one hit: for an attack of
				// 10 and a ratio of 1.5 the altar is 15 down. Compared to 3 decimal places.
				Assert.Equal(thug.SoldierLevelData.Attack * table.GetRatio((int)thug.AttackType, (int)armor), altar.MaxHealth - altar.CurrentHealth, 3);

				thug.ReceiveDamage(new Damage(40f, UnitCategory.DefenseBuilding, AttackType.Magic, DamageType.Fire));

				// The thug loses 40 times the Magic-against-its-defense ratio; with a ratio of 0.5
				// that is 20.
				Assert.Equal(thug.MaxHealth - 40f * table.GetRatio((int)AttackType.Magic, (int)thug.DefenseType), thug.CurrentHealth, 3);
			});
		}

		[Fact]
		public void AProjectileHitsTheTargetItWasFiredAtWhenAnotherShotFollowsBeforeItLands()
		{
			Battle(37, (battle, altar, thug) =>
			{
				// A gunman (soldier 2) fires bullets (Soldier.xml); its second shot leaves before the first lands.
				Point2D deployed = new Point2D(20, 20);
				battle.MobileUnitManager.AddAttackerSoldier(deployed, 2, 1, 0);
				float distance;
				// The thug at (37,40) is nearest to (20,20) until the gunman appears there, so a
				// different answer means the gunman exists.
				Frames.Until(() => battle.MobileUnitManager.GetClosestAttackerSoldier(deployed, UnitType.Any, out distance) != thug);
				DamageMediator gun = DamageMediatorFactory.GetMediator((BattleSoldierMobileUnit)battle.MobileUnitManager.GetClosestAttackerSoldier(deployed, UnitType.Any, out distance));
				gun.HitTarget(thug, new Damage(7f, UnitCategory.DefenseBuilding, AttackType.Magic, DamageType.Gun));
				// The second shot goes to the altar before the first lands; the thug's health must
				// show only the 7-point shot scaled by its ratio.
				gun.HitTarget(altar, new Damage(5f, UnitCategory.DefenseBuilding, AttackType.Magic, DamageType.Gun));
				Frames.Run(150);

				Assert.Equal(thug.MaxHealth - 7f * GameData.Instance.AttackRatio.GetRatio((int)AttackType.Magic, (int)thug.DefenseType), thug.CurrentHealth, 3);
			});
		}
	}
}
