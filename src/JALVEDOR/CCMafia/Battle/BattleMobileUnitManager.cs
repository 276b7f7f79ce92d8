/*
 * Keeps track of a battle's mobile units: soldiers and heroes, each split into attacking and
 * defending sides. BattleMobileUnitSpawner creates the units; once each unit is ready, its
 * callback stores it here, subscribes its kill and hit handlers and writes an entry into the
 * shared BattleData keyed by UniqueUnitId. Kill handlers raise the public events and remove that
 * entry. An attacking-army counter goes up on each attacker spawn and down on each attacker death,
 * and reaching zero raises AllAttackingArmyKilled. Update, the closest-unit and range queries,
 * stopping, disposal and debug saving all walk the same four containers.
 */
namespace JALVEDOR.CCMafia.Battle
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using JALVEDOR.GameContext;
    using JALVEDOR.CCMafia.Buildings;
    using JALVEDOR.CCMafia.Data;
    using JALVEDOR.CCMafia.SharedData;
    using JALVEDOR.DC;
    using UnityEngine;

    using JALVEDOR.CCMafia.FightClub;

    /// <summary>
    /// Other battle code talks to mobile units through this class. Every spawn path ends in a
    /// callback, so a unit appears in the containers and in shared data only after the spawner
    /// reports it.
    /// </summary>
    public class BattleMobileUnitManager
    {
        /// <summary>
        /// The last argument carries -1 for spawns and attacker deaths and 0 for defender deaths,
        /// as the raisers below pass it.
        /// </summary>
        public delegate void HeroEventCallback(int pServerIndexId, int pHeroId, int pHeroLevel, int pSkillLevel, int pBaseId);

        /// <summary>
        /// Carries the soldier's type id, level and army camp base id. The per-unit UniqueUnitId is
        /// not passed to listeners.
        /// </summary>
        public delegate void SoldierEventCallback(int pSoldierId, int pSoldierLevel, int pArmyCampId);

        /// <summary>
        /// These are the live sets. DeactivateUnit removes units from them. Update, the queries,
        /// StopAllAliveUnits, DisposeAllUnits and SaveData all iterate them.
        /// </summary>
        private BattleSoldierContainer defenderSoldiers;
        private BattleSoldierContainer attackerSoldiers;

        private BattleHeroContainer defenderHeroes;
        private BattleHeroContainer attackerHeroes;

        /// <summary>
        /// Built in the constructor and set to null in Dispose, so the Add and PreCache methods can
        /// only be used between those two calls.
        /// </summary>
        private BattleMobileUnitSpawner unitSpawner = null;
        public event SoldierEventCallback DefendingSoldierKilled;
        public event SoldierEventCallback AttackingSoldierKilled;
        public event HeroEventCallback DefendingHeroKilled;
        public event HeroEventCallback AttackingHeroKilled;
        public event HeroEventCallback HeroSpawned;
        public event Action<IAttackerEntity> EntityWasHit;
        /// <summary>
        /// Raised from UpdateAttackingArmyCounter when an attacker death brings the counter to zero
        /// or below.
        /// </summary>
        public event System.Action AllAttackingArmyKilled;

        /// <summary>
        /// Holds the number of attacking units (soldiers and heroes) that were alive when they
        /// spawned, minus the attacking deaths seen so far. Defender units never change it.
        /// </summary>
        private int attackingArmyCounter = 0;

        /// <summary>
        /// BuildingManager must be assigned before the spawner is built, because the spawner takes
        /// its grid and parent object from it.
        /// </summary>
        public BattleMobileUnitManager(BattleBuildingManager pBuildingManager, BattleController pController, BattleData battleData, DataContainer<BattleData> dataContainer)
        {
            this.defenderSoldiers = new BattleSoldierContainer();
            this.attackerSoldiers = new BattleSoldierContainer();

            this.defenderHeroes = new BattleHeroContainer();
            this.attackerHeroes = new BattleHeroContainer();

            this.BuildingManager = pBuildingManager;
            this.BattleController = pController;
            this.battleSharedData = battleData;
            this.battleSharedDataContainer = dataContainer;

            this.unitSpawner = new BattleMobileUnitSpawner(
                this.BattleController,
                this.BuildingManager.Grid,
                this.BuildingManager.ParentObject);
            // Units move here when they are deactivated so they can still be disposed and logged.
            // The starting capacity of 200 is only a size hint; the list grows past it.
            deactivatedMobileUnits = new List<AbstractBattleMobileUnit>(200);
            this.attackingArmyCounter = 0;
        }

        /// <summary>
        /// Every spawn writes an entry keyed by UniqueUnitId and every handled death removes one.
        /// Setting ScheduledNotificationRequested on the container marks that the data changed.
        /// </summary>
        private BattleData battleSharedData;
        private DataContainer<BattleData> battleSharedDataContainer;

        public BattleBuildingManager BuildingManager { get; private set; }

        public BattleController BattleController { get; private set; }

        /// <summary>
        /// Collects every unit passed to DeactivateUnit, whatever its type. Nothing in this class
        /// removes entries from it.
        /// </summary>
        private List<AbstractBattleMobileUnit> deactivatedMobileUnits;

        /// <summary>
        /// The order matters. Alive units are asked to stop first, then every unit, including
        /// deactivated ones, is disposed, and only then are the containers disposed, since
        /// DisposeAllUnits reads from them. Event subscribers are cleared last.
        /// </summary>
        public void Dispose()
        {
            this.StopAllAliveUnits();
            this.DisposeAllUnits();

            this.defenderSoldiers.Dispose();
            this.attackerSoldiers.Dispose();

            this.defenderHeroes.Dispose();
            this.attackerHeroes.Dispose();

            this.unitSpawner = null;
            this.DefendingSoldierKilled = null;
            this.AttackingSoldierKilled = null;
            this.DefendingHeroKilled = null;
            this.AttackingHeroKilled = null;
            this.HeroSpawned = null;
            this.EntityWasHit = null;
            this.AllAttackingArmyKilled = null;
        }

        #region Adding mobile unit methods

        public void AddDefenderSoldier(int pSoldierId, int pArmyCampId, int pLevel)
        {
            // If the registered entity is not a BattleArmyCampBuildingEntity, the as cast yields
            // null and nothing is spawned. That early return happens before any loading entry is
            // added, so the loading count stays balanced.
            var armyCampEntity = this.BuildingManager.GetRegisteredBuildingEntity(pArmyCampId) as BattleArmyCampBuildingEntity;
            if (armyCampEntity == null)
            {
                return;
            }

            // This loading entry is removed at the end of the spawn callback. If the callback
            // never runs, the entry stays counted.
            LoadingManager.Instance.AddAssetToLoading(LoadingAssetType.Soldier);
            unitSpawner.SpawnDefenderSoldier(
                pSoldierId,
                pLevel,
                armyCampEntity,
                (BattleSoldierDefenderMobileUnit unitEntity) =>
                {
                    // The unit is stored and linked to its army camp before StartUnit runs. The
                    // kill and hit handlers are subscribed before it starts too, so no death or
                    // hit raised once the unit is running goes unseen.
                    defenderSoldiers.AddSoldier(unitEntity);

                    armyCampEntity.AddDefender(unitEntity);

                    unitEntity.MobileUnitKilled += SoldierKilledEventHandler;
                    unitEntity.entityWasHitEvent += EntityHitEventHandler;

                    unitEntity.StartUnit();

                    // The final false marks the unit as a defender in the shared data.
                    SoldierSharedBattleData soldierData = new SoldierSharedBattleData(
                        unitEntity.SoldierData.Id,
                        unitEntity.CurrentHealth,
                        unitEntity.MaxHealth,
                        unitEntity.SceneObject.transform,
                        false);

                    this.battleSharedData.SoldierData[unitEntity.UniqueUnitId] = soldierData;
                    // Shared data is written after StartUnit, so the health values are read from
                    // the unit once it has started.
                    this.battleSharedDataContainer.ScheduledNotificationRequested = true;

                    LoadingManager.Instance.RemoveAssetFromLoading(LoadingAssetType.Soldier);
                });
        }

        /// <summary>
        /// Attacker soldiers add no loading entry. Each one is counted toward the attacking army as
        /// soon as its callback runs.
        /// </summary>
        public void AddAttackerSoldier(Point2D pPosition, int pSoldierId, int pLevel, int pArmyCampBaseId)
        {
            this.unitSpawner.SpawnAttackerSoldier(
                pPosition,
                pSoldierId,
                pLevel,
                pArmyCampBaseId,
                (BattleSoldierAttackerMobileUnit unitEntity) =>
                {
                    attackerSoldiers.AddSoldier(unitEntity);
                    // A freshly spawned live unit increases the counter by one. If the unit were
                    // already dead at this point, the same call would decrease the counter
                    // instead.
                    UpdateAttackingArmyCounter(unitEntity);

                    unitEntity.MobileUnitKilled += SoldierKilledEventHandler;
                    unitEntity.entityWasHitEvent += EntityHitEventHandler;

                    unitEntity.StartUnit();

                    SoldierSharedBattleData soldierData = new SoldierSharedBattleData(
                        unitEntity.SoldierData.Id,
                        unitEntity.CurrentHealth,
                        unitEntity.MaxHealth,
                        unitEntity.SceneObject.transform,
                        true);

                    this.battleSharedData.SoldierData[unitEntity.UniqueUnitId] = soldierData;
                    this.battleSharedDataContainer.ScheduledNotificationRequested = true;
                });
        }

        /// <summary>
        /// Follows the same path as attacker soldiers, and also raises HeroSpawned. The talent id
        /// stored in shared data is read back from the spawned unit rather than taken from
        /// pTalentId.
        /// </summary>
        public void AddAttackerHero(Point2D pPosition, int pHeroId, int pServerIndexId, int pLevel, int pSkillLevel, int pTalentId)
        {
            unitSpawner.SpawnAttackerHero(
                pPosition,
                pHeroId,
                pServerIndexId,
                pLevel,
                pSkillLevel,
                pTalentId,
                (BattleHeroAttackerMobileUnit AttackerHero) =>
                {
                    attackerHeroes.AddHero(AttackerHero);
                    UpdateAttackingArmyCounter(AttackerHero);

                    AttackerHero.MobileUnitKilled += HeroKilledEventHandler;
                    AttackerHero.entityWasHitEvent += EntityHitEventHandler;

                    AttackerHero.StartUnit();
                    // A base id of -1 is passed because attacker heroes have no hero base.
                    OnHeroSpawned(AttackerHero.HeroServerIndexId, AttackerHero.HeroTypeId, AttackerHero.Level, AttackerHero.SkillLevel, -1);

                    HeroSharedBattleData heroData = new HeroSharedBattleData(
                        AttackerHero.CurrentHealth,
                        AttackerHero.MaxHealth,
                        AttackerHero.Energy,
                        AttackerHero.MaxEnergy,
                        AttackerHero.SceneObject.transform,
                        true,
                        pLevel,
                        AttackerHero.TalentId);

                    // Hero shared data also carries energy and the requested level pLevel,
                    // alongside the attacker flag true.
                    this.battleSharedData.HeroData[AttackerHero.UniqueUnitId] = heroData;
                    this.battleSharedDataContainer.ScheduledNotificationRequested = true;
                });
        }

        /// <summary>
        /// Which container the hero joins depends on pTeam: Attacker goes to attackerHeroes and
        /// also counts toward the attacking army, while Defender goes to defenderHeroes. A team
        /// value other than these two joins neither container but still gets its handlers and a
        /// shared-data entry.
        /// </summary>
        public void AddFightClubHero(Point2D pPosition, int pHeroId, int pServerIndexId, int pLevel, int pSkillLevel, int pTalentId, BattleBuildingEntity pBuilding, FightClubConsts.Team pTeam, System.Action<FightClubMobileUnit> pOnUnitSpawnedCallback)
        {
            LoadingManager.Instance.AddAssetToLoading(LoadingAssetType.Hero);

            unitSpawner.SpawnFightClubHero(
                pPosition,
                pHeroId,
                pServerIndexId,
                pLevel,
                pSkillLevel,
                pTalentId,
                pBuilding,
                pTeam,
                (FightClubMobileUnit heroUnit) =>
                {
                    if (pTeam == FightClubConsts.Team.Attacker)
                    {
                        attackerHeroes.AddHero(heroUnit);
                        UpdateAttackingArmyCounter(heroUnit);
                    }
                    else if (pTeam == FightClubConsts.Team.Defender)
                    {
                        defenderHeroes.AddHero(heroUnit);
                    }

                    // Unlike the other spawn callbacks, this one does not call StartUnit. The
                    // finished unit is handed to pOnUnitSpawnedCallback instead.
                    heroUnit.MobileUnitKilled += HeroKilledEventHandler;
                    heroUnit.entityWasHitEvent += EntityHitEventHandler;

                    OnHeroSpawned(heroUnit.HeroServerIndexId, heroUnit.HeroTypeId, heroUnit.Level, heroUnit.SkillLevel, -1);

                    HeroSharedBattleData heroData = new HeroSharedBattleData(
                        heroUnit.CurrentHealth,
                        heroUnit.MaxHealth,
                        heroUnit.Energy,
                        heroUnit.MaxEnergy,
                        heroUnit.SceneObject.transform,
                        pTeam != FightClubConsts.Team.Defender,
                        pLevel,
                        heroUnit.TalentId);

                    this.battleSharedData.HeroData[heroUnit.UniqueUnitId] = heroData;
                    this.battleSharedDataContainer.ScheduledNotificationRequested = true;

                    // The loading entry is released before the caller's callback runs, so the
                    // caller sees loading already reduced by this hero.
                    LoadingManager.Instance.RemoveAssetFromLoading(LoadingAssetType.Hero);
                    pOnUnitSpawnedCallback.Invoke(heroUnit);
                });
        }

        public void AddDefenderHero(int pHeroBaseBuildingIndexId, int pHeroId, int pServerIndexId, int pLevel, int pSkillLevel, int pTalentId)
        {
            // As with soldiers, a missing hero base means no defender is spawned and no loading
            // entry is added.
            var heroBaseEntity = this.BuildingManager.GetRegisteredBuildingEntity(pHeroBaseBuildingIndexId) as BattleHeroBaseBuildingEntity;
            if (heroBaseEntity == null)
            {
                return;
            }

            LoadingManager.Instance.AddAssetToLoading(LoadingAssetType.Hero);
            unitSpawner.SpawnDefenderHero(
                pHeroId,
                pServerIndexId,
                pLevel,
                pSkillLevel,
                pTalentId,
                heroBaseEntity,
                (BattleHeroDefenderMobileUnit DefenderHero) =>
                {
                    defenderHeroes.AddHero(DefenderHero);

                    // The hero base keeps its own reference to the defender, alongside
                    // defenderHeroes.
                    heroBaseEntity.AddDefender(DefenderHero);

                    DefenderHero.MobileUnitKilled += HeroKilledEventHandler;
                    DefenderHero.entityWasHitEvent += EntityHitEventHandler;

                    DefenderHero.StartUnit();

                    HeroSharedBattleData heroData = new HeroSharedBattleData(
                         DefenderHero.CurrentHealth,
                         DefenderHero.MaxHealth,
                         DefenderHero.Energy,
                         DefenderHero.MaxEnergy,
                         DefenderHero.SceneObject.transform,
                         false,
                         pLevel,
                         DefenderHero.TalentId);

                    this.battleSharedData.HeroData[DefenderHero.UniqueUnitId] = heroData;
                    this.battleSharedDataContainer.ScheduledNotificationRequested = true;

                    LoadingManager.Instance.RemoveAssetFromLoading(LoadingAssetType.Hero);
                });
        }

        #endregion

        /// <summary>
        /// A live unit adds one and a dead unit subtracts one. For example, two attackers spawn and
        /// the counter reaches 2. The first death brings it to 1, and the second brings it to 0,
        /// which raises AllAttackingArmyKilled.
        /// </summary>
        private void UpdateAttackingArmyCounter(AbstractBattleMobileUnit pUnit)
        {
            if (pUnit.IsAlive)
            {
                ++attackingArmyCounter;
            }
            else
            {
                --attackingArmyCounter;

                // The check uses <= 0, so once the count is at or below zero, every further
                // decrement raises the event again.
                if (attackingArmyCounter <= 0 && this.AllAttackingArmyKilled != null)
                {
                    this.AllAttackingArmyKilled();
                }
            }
        }

        /// <summary>
        /// Units are updated in a fixed order: attacker soldiers, defender soldiers, attacker
        /// heroes, then defender heroes. Dead units that are still in a container are updated as
        /// well.
        /// </summary>
        public void Update()
        {
            foreach (AbstractBattleMobileUnit unit in this.attackerSoldiers.GetAllSoldiers())
            {
                unit.Update();
            }

            foreach (AbstractBattleMobileUnit unit in this.defenderSoldiers.GetAllSoldiers())
            {
                unit.Update();
            }

            foreach (AbstractBattleMobileUnit unit in this.attackerHeroes.GetAllHeros())
            {
                unit.Update();
            }

            foreach (AbstractBattleMobileUnit unit in this.defenderHeroes.GetAllHeros())
            {
                unit.Update();
            }
        }

        /// <summary>
        /// The unit goes into the deactivated list before its type is checked, so even units that
        /// are neither soldiers nor heroes are kept for disposal and debug saving. Soldiers and
        /// heroes are then removed from the container for their side.
        /// </summary>
        public void DeactivateUnit(AbstractBattleMobileUnit pUnit)
        {
            this.deactivatedMobileUnits.Add(pUnit);

            BattleSoldierMobileUnit soldier = pUnit as BattleSoldierMobileUnit;
            if (soldier != null)
            {
                this.DeactivateSoldier(soldier);
                return;
            }

            BattleHeroMobileUnit hero = pUnit as BattleHeroMobileUnit;
            if (hero != null)
            {
                this.DeactivateHero(hero);
                return;
            }
        }

        /// <summary>
        /// The side is chosen by IsDefender, so the unit must report the same side it was added
        /// under. Otherwise the removal targets the wrong container.
        /// </summary>
        private void DeactivateSoldier(BattleSoldierMobileUnit pSoldier)
        {
            bool success = false;
            if (pSoldier.IsDefender)
            {
                success = this.defenderSoldiers.RemoveSoldier(pSoldier);
            }
            else
            {
                success = this.attackerSoldiers.RemoveSoldier(pSoldier);
            }
        }

        private void DeactivateHero(BattleHeroMobileUnit pHero)
        {
            bool success = false;
            if (pHero.IsDefender)
            {
                success = this.defenderHeroes.RemoveHero(pHero);
            }
            else
            {
                success = this.attackerHeroes.RemoveHero(pHero);
            }
        }

        /// <summary>
        /// The four closest-unit methods differ only in the container they pass to GetClosestUnit.
        /// </summary>
        public AbstractBattleMobileUnit GetClosestDefenderSoldier(Point2D pPoint, UnitType pMoveType, out float pDistanceSquared)
        {
            ICollection<AbstractBattleMobileUnit> soldiers = this.defenderSoldiers.GetAllSoldiers();
            AbstractBattleMobileUnit closestUnit = this.GetClosestUnit(pPoint, pMoveType, out pDistanceSquared, soldiers);
            return closestUnit;
        }

        public AbstractBattleMobileUnit GetClosestAttackerSoldier(Point2D pPoint, UnitType pMoveType, out float pDistanceSquared)
        {
            ICollection<AbstractBattleMobileUnit> soldiers = this.attackerSoldiers.GetAllSoldiers();
            AbstractBattleMobileUnit closestUnit = this.GetClosestUnit(pPoint, pMoveType, out pDistanceSquared, soldiers);
            return closestUnit;
        }

        public AbstractBattleMobileUnit GetClosestAttackerHero(Point2D pPoint, UnitType pMoveType, out float pDistanceSquared)
        {
            ICollection<AbstractBattleMobileUnit> heroes = this.attackerHeroes.GetAllHeros();
            AbstractBattleMobileUnit closestUnit = this.GetClosestUnit(pPoint, pMoveType, out pDistanceSquared, heroes);
            return closestUnit;
        }

        public AbstractBattleMobileUnit GetClosestDefenderHero(Point2D pPoint, UnitType pMoveType, out float pDistanceSquared)
        {
            ICollection<AbstractBattleMobileUnit> heros = this.defenderHeroes.GetAllHeros();
            AbstractBattleMobileUnit closestUnit = this.GetClosestUnit(pPoint, pMoveType, out pDistanceSquared, heros);
            return closestUnit;
        }

        /// <summary>
        /// Returns null when no alive unit matches. In that case pDistanceSquared stays at
        /// float.MaxValue, so callers should check for null before using the distance.
        /// </summary>
        private AbstractBattleMobileUnit GetClosestUnit(Point2D pPoint, UnitType pMoveType, out float pDistanceSquared, ICollection<AbstractBattleMobileUnit> pUnitCollection)
        {
            AbstractBattleMobileUnit closestUnit = null;
            pDistanceSquared = float.MaxValue;

            foreach (AbstractBattleMobileUnit unit in pUnitCollection)
            {
                if (unit.IsAlive)
                {
                    // UnitType.Any matches every move type. Any other value must equal the unit's
                    // MoveType exactly.
                    if (unit.MoveType == pMoveType || pMoveType == UnitType.Any)
                    {
                        // Squared distances are compared throughout, which skips the square root
                        // while keeping the same ordering. The strict < keeps the first unit found
                        // when two are equally close.
                        float distance = (unit.CurrentPosition - pPoint).MagnitudeSquared;
                        if (distance < pDistanceSquared)
                        {
                            pDistanceSquared = distance;
                            closestUnit = unit;
                        }
                    }
                }
            }

            return closestUnit;
        }

        /// <summary>
        /// Passing a minimum range of 0 includes units standing exactly at pPoint.
        /// </summary>
        public void GetAttackersOnRange(Point2D pPoint, float pRange, ICollection<AbstractBattleMobileUnit> pResult)
        {
            this.GetAttackersOnRange(pPoint, 0, pRange, pResult);
        }

        public void GetDefendersOnRange(Point2D pPoint, float pRange, ICollection<AbstractBattleMobileUnit> pResult)
        {
            this.GetDefendersOnRange(pPoint, 0, pRange, pResult);
        }

        /// <summary>
        /// Results are appended to pResult without clearing it. Attacker heroes are added before
        /// attacker soldiers.
        /// </summary>
        public void GetAttackersOnRange(Point2D pPoint, float pMinRange, float pMaxRange, ICollection<AbstractBattleMobileUnit> pResult)
        {
            this.GetUnitsOnRangeBruteForce(
                pPoint,
                pMinRange,
                pMaxRange,
                this.attackerHeroes.GetAllHeros(),
                pResult);

            this.GetUnitsOnRangeBruteForce(
                pPoint,
                pMinRange,
                pMaxRange,
                this.attackerSoldiers.GetAllSoldiers(),
                pResult);
        }

        /// <summary>
        /// Defender soldiers are added before defender heroes, which is the reverse of the attacker
        /// order.
        /// </summary>
        public void GetDefendersOnRange(Point2D pPoint, float pMinRange, float pMaxRange, ICollection<AbstractBattleMobileUnit> pResult)
        {
            this.GetUnitsOnRangeBruteForce(
                pPoint,
                pMinRange,
                pMaxRange,
                this.defenderSoldiers.GetAllSoldiers(),
                pResult);

            this.GetUnitsOnRangeBruteForce(
                pPoint,
                pMinRange,
                pMaxRange,
                this.defenderHeroes.GetAllHeros(),
                pResult);
        }

        public void GetDefendingSoldiersInRange(Point2D pPoint, float pRange, ICollection<AbstractBattleMobileUnit> pResult)
        {
            this.GetUnitsOnRangeBruteForce(pPoint, 0, pRange, this.defenderSoldiers.GetAllSoldiers(), pResult);
        }

        public void GetDefendingHerosInRange(Point2D pPoint, float pRange, ICollection<AbstractBattleMobileUnit> pResult)
        {
            this.GetUnitsOnRangeBruteForce(pPoint, 0, pRange, this.defenderHeroes.GetAllHeros(), pResult);
        }

        public void GetAttackingSoldiersInRange(Point2D pPoint, float pRange, ICollection<AbstractBattleMobileUnit> pResult)
        {
            this.GetUnitsOnRangeBruteForce(pPoint, 0, pRange, this.attackerSoldiers.GetAllSoldiers(), pResult);
        }

        public void GetAttackingHerosInRange(Point2D pPoint, float pRange, ICollection<AbstractBattleMobileUnit> pResult)
        {
            this.GetUnitsOnRangeBruteForce(pPoint, 0, pRange, this.attackerHeroes.GetAllHeros(), pResult);
        }

        /// <summary>
        /// Both bounds are squared once so they can be compared with squared distances. The
        /// accepted band is half-open. With a minimum of 2 and a maximum of 5 (4 and 25 squared), a
        /// unit at distance 2 is included and a unit at distance 5 is excluded.
        /// </summary>
        private void GetUnitsOnRangeBruteForce(Point2D pPoint, float pMinRange, float pMaxRange, ICollection<AbstractBattleMobileUnit> pUnits, ICollection<AbstractBattleMobileUnit> pResult)
        {
            float MaxRangeSqr = pMaxRange * pMaxRange;
            float MinRangeSqr = pMinRange * pMinRange;

            foreach (AbstractBattleMobileUnit unit in pUnits)
            {
                // Dead units that are still held in a container are skipped here, as in
                // GetClosestUnit.
                if (unit.IsAlive)
                {
                    Point2D distanceVector = unit.CurrentPosition - pPoint;
                    float distanceSqr = distanceVector.MagnitudeSquared;

                    if (distanceSqr < MaxRangeSqr && distanceSqr >= MinRangeSqr)
                    {
                        pResult.Add(unit);
                    }
                }
            }
        }

        /// <summary>
        /// Only alive units receive RequestStopUnit. Dead ones and those in the deactivated list
        /// are left alone.
        /// </summary>
        public void StopAllAliveUnits()
        {
            foreach (BattleSoldierMobileUnit soldier in this.defenderSoldiers.GetAllSoldiers())
            {
                if (soldier.IsAlive)
                {
                    soldier.RequestStopUnit();
                }
            }

            foreach (BattleSoldierMobileUnit soldier in this.attackerSoldiers.GetAllSoldiers())
            {
                if (soldier.IsAlive)
                {
                    soldier.RequestStopUnit();
                }
            }

            foreach (BattleHeroMobileUnit hero in this.defenderHeroes.GetAllHeros())
            {
                if (hero.IsAlive)
                {
                    hero.RequestStopUnit();
                }
            }

            foreach (BattleHeroMobileUnit hero in this.attackerHeroes.GetAllHeros())
            {
                if (hero.IsAlive)
                {
                    hero.RequestStopUnit();
                }
            }
        }

        /// <summary>
        /// Disposes units in the four containers and in the deactivated list. The collections
        /// themselves are left as they are.
        /// </summary>
        public void DisposeAllUnits()
        {
            foreach (BattleSoldierMobileUnit soldier in this.defenderSoldiers.GetAllSoldiers())
            {
                soldier.Dispose();
            }

            foreach (BattleSoldierMobileUnit soldier in this.attackerSoldiers.GetAllSoldiers())
            {
                soldier.Dispose();
            }

            foreach (BattleHeroMobileUnit hero in this.defenderHeroes.GetAllHeros())
            {
                hero.Dispose();
            }

            foreach (BattleHeroMobileUnit hero in this.attackerHeroes.GetAllHeros())
            {
                hero.Dispose();
            }

            foreach (AbstractBattleMobileUnit unit in this.deactivatedMobileUnits)
            {
                unit.Dispose();
            }
        }

        /// <summary>
        /// Writes each unit's debug log into a Units folder under the Debug folder in
        /// Application.persistentDataPath.
        /// </summary>
        public void SaveData()
        {
            string debugPath = Path.Combine(
                UnityEngine.Application.persistentDataPath,
                "Debug");

            debugPath = Path.Combine(debugPath, "Units");

            Debug.Log("Saving Battle data at: " + debugPath);
            // Any existing Units folder is deleted recursively first, so each save replaces the
            // previous dump instead of mixing with it.
            if (Directory.Exists(debugPath))
            {
                Directory.Delete(debugPath, true);
            }

            Directory.CreateDirectory(debugPath);
            string absolutePath = Path.GetFullPath(debugPath);

            // Each unit's logger writes into the absolute folder path, deactivated units included.
            foreach (AbstractBattleMobileUnit soldier in this.defenderSoldiers.GetAllSoldiers())
            {
                soldier.Logger.SaveDebugDataToFile(absolutePath);
            }

            foreach (AbstractBattleMobileUnit soldier in this.attackerSoldiers.GetAllSoldiers())
            {
                soldier.Logger.SaveDebugDataToFile(absolutePath);
            }

            foreach (AbstractBattleMobileUnit hero in this.defenderHeroes.GetAllHeros())
            {
                hero.Logger.SaveDebugDataToFile(absolutePath);
            }

            foreach (AbstractBattleMobileUnit hero in this.attackerHeroes.GetAllHeros())
            {
                hero.Logger.SaveDebugDataToFile(absolutePath);
            }

            foreach (AbstractBattleMobileUnit unit in this.deactivatedMobileUnits)
            {
                unit.Logger.SaveDebugDataToFile(absolutePath);
            }
        }

        /// <summary>
        /// Reached through MobileUnitKilled on soldier units. For attackers, the counter is
        /// decreased before AttackingSoldierKilled is raised. So when the last attacker dies,
        /// AllAttackingArmyKilled fires before the soldier event.
        /// </summary>
        private void SoldierKilledEventHandler(AbstractBattleMobileUnit pUnitKilled)
        {
            BattleSoldierMobileUnit soldier = pUnitKilled as BattleSoldierMobileUnit;
            if (soldier.IsDefender)
            {
                OnDefendingSoldierKilled(soldier.UniqueUnitId, soldier.SoldierData.Id, soldier.Level, soldier.ArmyCampBaseId);
            }
            else
            {
                UpdateAttackingArmyCounter(pUnitKilled);
                OnAttackingSoldierKilled(soldier.UniqueUnitId, soldier.SoldierData.Id, soldier.Level, soldier.ArmyCampBaseId);
            }
        }

        /// <summary>
        /// The shared-data entry is removed, and the notification flag set, only when
        /// DefendingSoldierKilled has at least one subscriber.
        /// </summary>
        private void OnDefendingSoldierKilled(int pUniqueId, int pSoldierId, int pSoldierLevel, int pArmyCampBaseId)
        {
            if (DefendingSoldierKilled != null)
            {
                DefendingSoldierKilled(pSoldierId, pSoldierLevel, pArmyCampBaseId);
                this.battleSharedData.SoldierData.Remove(pUniqueId);
                this.battleSharedDataContainer.ScheduledNotificationRequested = true;
            }
        }

        /// <summary>
        /// As with defenders, the entry is removed only while AttackingSoldierKilled has
        /// subscribers.
        /// </summary>
        private void OnAttackingSoldierKilled(int pUniqueId, int pSoldierId, int pSoldierLevel, int pArmyCampBaseId)
        {
            if (AttackingSoldierKilled != null)
            {
                AttackingSoldierKilled(pSoldierId, pSoldierLevel, pArmyCampBaseId);
                this.battleSharedData.SoldierData.Remove(pUniqueId);
                this.battleSharedDataContainer.ScheduledNotificationRequested = true;
            }
        }

        /// <summary>
        /// Unlike soldiers, hero shared data is removed and the notification flag is set whether or
        /// not anyone listens to the kill events. Defender deaths pass base id 0 and attacker
        /// deaths pass -1.
        /// </summary>
        private void HeroKilledEventHandler(AbstractBattleMobileUnit pUnitKilled)
        {
            BattleHeroMobileUnit hero = pUnitKilled as BattleHeroMobileUnit;
            if (hero.IsDefender)
            {
                OnDefendingHeroKilled(hero, 0);
            }
            else
            {
                UpdateAttackingArmyCounter(pUnitKilled);
                OnAttackingHeroKilled(hero, -1);
            }

            this.battleSharedData.HeroData.Remove(hero.UniqueUnitId);
            this.battleSharedDataContainer.ScheduledNotificationRequested = true;
        }

        private void OnDefendingHeroKilled(BattleHeroMobileUnit hero, int pBaseId)
        {
            if (DefendingHeroKilled != null)
            {
                DefendingHeroKilled(hero.HeroServerIndexId, hero.HeroTypeId, hero.Level, hero.SkillLevel, pBaseId);
            }
        }

        private void OnAttackingHeroKilled(BattleHeroMobileUnit hero, int pBaseId)
        {
            if (AttackingHeroKilled != null)
            {
                AttackingHeroKilled(hero.HeroServerIndexId, hero.HeroTypeId, hero.Level, hero.SkillLevel, pBaseId);
            }
        }

        private void OnHeroSpawned(int pServerIndexId, int pHeroId, int pHeroLevel, int pSkillLevel, int pBaseId)
        {
            if (HeroSpawned != null)
            {
                HeroSpawned(pServerIndexId, pHeroId, pHeroLevel, pSkillLevel, pBaseId);
            }
        }

        /// <summary>
        /// Every subscribed unit's hit is forwarded as EntityWasHit, carrying only the damage's
        /// attacker entity.
        /// </summary>
        private void EntityHitEventHandler(Damage pDamage)
        {
            this.OnEntityWasHit(pDamage.AttackerEntity);
        }

        private void OnEntityWasHit(IAttackerEntity attackerUnit)
        {
            if (this.EntityWasHit != null)
            {
                EntityWasHit(attackerUnit);
            }
        }

        #region pre-caching methods

        /// <summary>
        /// Both pre-cache methods forward the type, level and count straight to the spawner.
        /// </summary>
        public void PreCacheAttackingSoldiers(int pSoldierId, int pSoldierLevel, int pCount)
        {
            unitSpawner.PreCacheSoldiers(pSoldierId, pSoldierLevel, pCount);
        }

        public void PreCacheAttackingHeros(int pHeroId, int pHeroLevel, int pCount)
        {
            unitSpawner.PreCacheHeros(pHeroId, pHeroLevel, pCount);
        }

        #endregion

    }
}
