/*
 * Runs a two-team lane battle: it reads spawn points, bases and lane waypoints from a loaded
 * environment, spawns heroes into team/lane/depth slots, and starts and ends the fight in response
 * to notifications. The environment must load before any hero spawns, because spawning reads the
 * spawn locations and lane waypoint transforms that loading fills in. Spawns finish in callbacks,
 * so spawningHeroCount tracks heroes still in flight and a start request waits until it reaches
 * zero. At start, each hero is linked to every opposing hero in its lane, and both bases get HP
 * from their team's hero HP. The battle ends through base destruction, all heroes dying, or the
 * player leaving, and each path posts an END_BATTLE or PRE_END_BATTLE result.
 */
namespace JALVEDOR.CCMafia.FightClub
{
    using UnityEngine;
    using NC;
    using NC.Context;
    using JALVEDOR.Util;
    using JALVEDOR.CCMafia.SharedData;
    using JALVEDOR.CCMafia.Buildings;
    using System;
    using System.Collections.Generic;
    using JALVEDOR.CCMafia.Battle;
    using JALVEDOR.CCMafia.UI;
    using System.Collections;
    using FightClubHeroesData = SharedData.PlayerAttackingArmySharedData.HeroInfo;
    
    /// <summary>
    /// This class will instantiate the battle buildings and heroes, and handle the commands.
    /// </summary>
    public class FightClubBattleController : BattleController
    {
        /// <summary>
        /// One base per team, indexed by the team's int value and filled by SetBaseLocations.
        /// </summary>
        private FightClubBuildingEntity[] buildingBases;
        /// <summary>
        /// Tile coordinate each lane's heroes walk toward, indexed by lane.
        /// </summary>
        private Point2D[] waypoints;
        /// <summary>
        /// Scene transforms of the lane waypoints, used to turn newly spawned heroes toward their
        /// lane; ClearSetupObjects destroys them when the battle starts.
        /// </summary>
        private Transform[] waypointTransforms;
        /// <summary>
        /// Spawn marker objects indexed [team, lane, depth], filled from the environment's
        /// SpawnLocation components.
        /// </summary>
        private GameObject[,,] spawnLocations;

        private readonly FightClubConsts.Team playerTeam;
        /// <summary>
        /// Spawned heroes per [team, lane, depth]; each list is created only when its first hero
        /// arrives, so null means the slot never had a hero.
        /// </summary>
        private List<FightClubMobileUnit>[,,] heroUnitsBySpawnLocation;
        /// <summary>
        /// How many spawn positions have been handed out in each slot, used to spread heroes
        /// sideways; it is raised when the spawn is requested, not when the hero arrives.
        /// </summary>
        private int[,,] pendingHeroCountBySpawnLocation;
        private List<FightClubHeroesData> playerHeroInfo;
        /// <summary>
        /// Player-team heroes whose spawn has completed; enemy spawns are not counted.
        /// </summary>
        private int deployedHeroCount;
        /// <summary>
        /// Spawn requests of either team whose callback has not run yet.
        /// </summary>
        private int spawningHeroCount;
        private bool isStartWaitingForSpawns;
        /// <summary>
        /// Heroes of both teams that are alive and will not revive; the battle ends when it reaches
        /// zero.
        /// </summary>
        private int totalAliveHeroCount = 0;
        /// <summary>
        /// Set only by the first base destroyed after the start, so later base destructions cannot
        /// change the recorded result.
        /// </summary>
        private BattleBuildingEntity firstDestroyedBase = null;

        public FightClubBattleController(GameObject pParent, FightClubConsts.Team pPlayerTeam, Grid pOverrideGrid)
            : base(pParent, pOverrideGrid)
        {
            // Each listener added here is removed again in Dispose with the same handler and
            // notification.
            NotificationCenter.Instance.AddListener<int, FightClubConsts.DeploymentPosition, FightClubConsts.SubPosition>(FightClubContextNotification.DEPLOY, OnHeroDeploy);
            NotificationCenter.Instance.AddListener<GameObject>(FightClubContextNotification.ENVIRONMENT_LOADED, OnEnvironmentLoaded);
            NotificationCenter.Instance.AddListener(FightClubContextNotification.CLEAR_DEPLOYMENT, OnPlayerHeroReset);
            NotificationCenter.Instance.AddListener(FightClubContextNotification.START_BATTLE, StartBattle);
            NotificationCenter.Instance.AddListener(FightClubContextNotification.EXIT_BATTLE, OnExitBattle);
            NotificationCenter.Instance.AddListener(FightClubContextNotification.END_BATTLE_CAMERA_FOCUSED, OnCameraFocused);
            BuildingManager.BuildingDestroyed += OnBattleEnd;
            playerTeam = pPlayerTeam;
            deployedHeroCount = 0;
            totalAliveHeroCount = 0;
            firstDestroyedBase = null;

            // Every lookup table is sized by the shared constants, so the team, lane and depth
            // enum values must stay within those counts.
            buildingBases = new FightClubBuildingEntity[FightClubConsts.TEAM_COUNT];
            waypoints = new Point2D[FightClubConsts.DEPLOYMENT_POSITION_COUNT];
            waypointTransforms = new Transform[FightClubConsts.DEPLOYMENT_POSITION_COUNT];
            spawnLocations = new GameObject[FightClubConsts.TEAM_COUNT, FightClubConsts.DEPLOYMENT_POSITION_COUNT, FightClubConsts.SUB_POSITION_COUNT];
            heroUnitsBySpawnLocation = new List<FightClubMobileUnit>[FightClubConsts.TEAM_COUNT, FightClubConsts.DEPLOYMENT_POSITION_COUNT, FightClubConsts.SUB_POSITION_COUNT];
            pendingHeroCountBySpawnLocation = new int[FightClubConsts.TEAM_COUNT, FightClubConsts.DEPLOYMENT_POSITION_COUNT, FightClubConsts.SUB_POSITION_COUNT];
            playerHeroInfo = new List<FightClubHeroesData>();
        }


        /// <summary>
        /// Destroys the battle scene.
        /// </summary>
        public override void Dispose()
        {
            NotificationCenter.Instance.RemoveListener<int, FightClubConsts.DeploymentPosition, FightClubConsts.SubPosition> (FightClubContextNotification.DEPLOY, OnHeroDeploy);
            NotificationCenter.Instance.RemoveListener<GameObject>(FightClubContextNotification.ENVIRONMENT_LOADED, OnEnvironmentLoaded);
            NotificationCenter.Instance.RemoveListener(FightClubContextNotification.CLEAR_DEPLOYMENT, OnPlayerHeroReset);
            NotificationCenter.Instance.RemoveListener(FightClubContextNotification.START_BATTLE, StartBattle);
            NotificationCenter.Instance.RemoveListener(FightClubContextNotification.EXIT_BATTLE, OnExitBattle);
            NotificationCenter.Instance.RemoveListener(FightClubContextNotification.END_BATTLE_CAMERA_FOCUSED, OnCameraFocused);
            NotificationCenter.Instance.RemoveListener(FightClubContextNotification.EXIT_BATTLE, OnExitBattle);
            // Goes over every slot of both teams, skipping slots whose list was never created.
            foreach(List<FightClubMobileUnit> heroes in heroUnitsBySpawnLocation)
            {
                if (heroes != null)
                {
                    foreach(FightClubMobileUnit hero in heroes)
                    {
                        hero.Dispose();
                    }

                    heroes.Clear();
                }
            }

            playerHeroInfo.Clear();
            base.Dispose();
        }


        /// <summary>
        /// Warms the unit cache with one unit of this hero's id and level, and keeps the info so a
        /// later deploy can find it by ServerIndexId.
        /// </summary>
        public void AddPlayerHero(FightClubHeroesData pHeroInfo)
        {
            MobileUnitManager.PreCacheAttackingHeros(pHeroInfo.Id, pHeroInfo.Level, 1);
            playerHeroInfo.Add(pHeroInfo);
        }


        /// <summary>
        /// Only the player's own heroes are shown during setup; opponent heroes stay hidden until
        /// StartAi activates them.
        /// </summary>
        public void SpawnInitialHero(FightClubHeroesData pHeroInfo, FightClubConsts.Team pTeam, FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth)
        {
            bool isVisible = pTeam == playerTeam;
            SpawnHero(pHeroInfo, pTeam, pLane, pDepth, isVisible);
        }


        /// <summary>
        /// Lists the player's spawned heroes with the lane and depth they were placed in, lane by
        /// lane and depth by depth; the list is empty if nothing was deployed.
        /// </summary>
        public List<DeployedHero> GetDeployPlayerHeroes()
        {
            List<DeployedHero> deployedHeroes = new List<DeployedHero>();

            for(int laneInt=0; laneInt < FightClubConsts.DEPLOYMENT_POSITION_COUNT; laneInt++)
            {
                for(int depthInt = 0; depthInt < FightClubConsts.SUB_POSITION_COUNT; depthInt++)
                {
                    List<FightClubMobileUnit> heroes = heroUnitsBySpawnLocation[(int)playerTeam, laneInt, depthInt];
                    if(heroes != null)
                    {
                        for (int i = 0; i < heroes.Count; i++)
                        {
                            DeployedHero hero = new DeployedHero();
                            hero.hero = heroes[i];
                            hero.lane = (FightClubConsts.DeploymentPosition)laneInt;
                            hero.depth = (FightClubConsts.SubPosition)depthInt;
                            deployedHeroes.Add(hero);
                        }
                    }
                }
            }

            return deployedHeroes;
        }


        /// <summary>
        /// Order matters: SetBaseLocations registers bases through BuildingManager, and all three
        /// steps fill the tables that SpawnHero and StartBattle read.
        /// </summary>
        private void OnEnvironmentLoaded(GameObject environment)
        {
            FindAllSpawnLocations(environment);
            SetBaseLocations(environment);
            SetWaypointLocations(environment);
        }


        protected override void InitBuildingManager()
        {
            BuildingManager = new FightClubBuildingManager(GroundGrid, ParentObject, this, battleSharedData, battleSharedDataContainer);
        }


        /// <summary>
        /// Handles a deploy request for the player team only.
        /// </summary>
        private void OnHeroDeploy(int pIndexId, FightClubConsts.DeploymentPosition pPosition, FightClubConsts.SubPosition pDepth)
        {
            // At most six player heroes may be deployed. deployedHeroCount only rises in the spawn
            // callback, so the heroes still spawning are counted against this cap as well.
            if(deployedHeroCount + spawningHeroCount >= FightClubConsts.HERO_LIMIT_PER_SIDE)
            {
                OverScreenText.Push(TextHelper.GetText(1871));
                return;
            }
            else if (IsBattleStarted)
            {
                return;
            }

            NotificationCenter.Instance.Notify(FightClubContextNotification.DEPLOY_SUCCESS, pIndexId, pPosition);
            FightClubHeroesData heroInfo = GetHeroInfo(pIndexId);
            if(heroInfo != null)
            {
                SpawnHero(heroInfo, playerTeam, pPosition, pDepth, true);
            }
        }


        /// <summary>
        /// Removes every deployed player hero from the scene and from the shared hero data, then
        /// resets each slot's pending count, so the next hero placed in a slot goes back to its
        /// centre position.
        /// </summary>
        private void OnPlayerHeroReset()
        {
            for(int laneInt=0; laneInt < FightClubConsts.DEPLOYMENT_POSITION_COUNT; laneInt++)
            {
                for(int depthInt = 0; depthInt < FightClubConsts.SUB_POSITION_COUNT; depthInt++)
                {
                    List<FightClubMobileUnit> heroes = heroUnitsBySpawnLocation[(int)playerTeam, laneInt, depthInt];
                    if (heroes != null)
                    {
                        foreach(FightClubMobileUnit hero in heroes)
                        {
                            GameObject.Destroy(hero.SceneObject);
                            hero.Dispose();
                            battleSharedDataContainer.Data.HeroData.Remove(hero.UniqueUnitId);
                            battleSharedDataContainer.NotifyChange();
                        }

                        heroes.Clear();
                        pendingHeroCountBySpawnLocation[(int)playerTeam, laneInt, depthInt] = 0;
                    }
                }
            }

            deployedHeroCount = 0;
        }


        /// <summary>
        /// Returns the first stored player hero whose ServerIndexId equals the given id.
        /// </summary>
        private FightClubHeroesData GetHeroInfo(int pIndexId)
        {
            FightClubHeroesData heroInfo = playerHeroInfo.Find(x => x.ServerIndexId == pIndexId);
            return heroInfo;
        }

        /// <summary>
        /// Requests a hero at the next free position in its slot; the unit arrives later through
        /// the callback, which files it under the same team, lane and depth captured here.
        /// </summary>
        private void SpawnHero(FightClubHeroesData pHeroInfo, FightClubConsts.Team pTeam, FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth, bool pIsVisible)
        {
            Vector3 spawnPosition = GetPositionInSpawnLocation(pTeam, pLane, pDepth);
            Point2D spawnCoord = GridUtil.WorldPointToTileCoord(spawnPosition, GroundGrid, false, Vector3.zero);

            // The hero is given the opposing team's base as its target, so bases must be
            // registered before any spawn.
            BattleBuildingEntity opponentBase = GetOpponentBase(pTeam);
            spawningHeroCount++;
            MobileUnitManager.AddFightClubHero(spawnCoord, pHeroInfo.Id, pHeroInfo.ServerIndexId, pHeroInfo.Level,
                pHeroInfo.SkillLevel, pHeroInfo.TalentId, opponentBase, pTeam, (hero) =>
                {
                    // Called when hero is spawned in.
                    if (heroUnitsBySpawnLocation[(int)pTeam, (int)pLane, (int)pDepth] == null)
                    {
                        heroUnitsBySpawnLocation[(int)pTeam, (int)pLane, (int)pDepth] = new List<FightClubMobileUnit>();
                    }

                    heroUnitsBySpawnLocation[(int)pTeam, (int)pLane, (int)pDepth].Add(hero);

                    // Turns the hero toward its lane waypoint, which needs SetWaypointLocations to
                    // have run for this lane.
                    hero.SceneObject.transform.LookAt(waypointTransforms[(int)pLane]);
                    hero.SceneObject.SetActive(pIsVisible);
                    if (pTeam == playerTeam)
                    {
                        deployedHeroCount++;
                    }
                    battleSharedDataContainer.NotifyChange();

                    // A start asked for while heroes were spawning runs once the last one is in.
                    spawningHeroCount--;
                    if (isStartWaitingForSpawns && spawningHeroCount == 0)
                    {
                        isStartWaitingForSpawns = false;
                        StartBattle();
                    }
                });
        }


        /// <summary>
        /// Order matters: StartAi counts and links heroes, SetBuildingHp sums their HP, and only
        /// then are the setup markers destroyed and the optional log (which reads the base HP)
        /// written.
        /// </summary>
        public override void StartBattle()
        {
            // Opposing heroes in a lane are linked only here, so the start waits for the heroes
            // still spawning; the last spawn callback calls it again.
            if (spawningHeroCount > 0)
            {
                isStartWaitingForSpawns = true;
                return;
            }
            StartAi();
            SetBuildingHp();
            ClearSetupObjects();

            if(battleSettingsData.ShouldLogFightClubSetup)
            {
                LogInitialFightClubSetup();
            }

            base.StartBattle();
        }


        /// <summary>
        /// For each hero of each team, subscribes to its death, shows it, counts it as alive, makes
        /// every opposing hero in the same lane (at any depth) a target, and sends it toward its
        /// lane waypoint.
        /// </summary>
        private void StartAi()
        {
            for (int teamInt = 0; teamInt < FightClubConsts.TEAM_COUNT; teamInt++)
            {
                for (int positionInt = 0; positionInt < FightClubConsts.DEPLOYMENT_POSITION_COUNT; positionInt++)
                {
                    for (int depthInt = 0; depthInt < FightClubConsts.SUB_POSITION_COUNT; depthInt++)
                    {
                        if (heroUnitsBySpawnLocation[teamInt, positionInt, depthInt] != null)
                        {
                            for (int heroI = 0; heroI < heroUnitsBySpawnLocation[teamInt, positionInt, depthInt].Count; heroI++)
                            {
                                FightClubMobileUnit hero = heroUnitsBySpawnLocation[teamInt, positionInt, depthInt][heroI];
                                // Unit death is handled through OnHeroDeathHandler from this point
                                // on.
                                hero.MobileUnitKilled += OnHeroDeathHandler;
                                // Opponent heroes spawned hidden by SpawnInitialHero become
                                // visible here.
                                hero.SceneObject.SetActive(true);
                                totalAliveHeroCount++;

                                for (int oppDepthInt = 0; oppDepthInt < FightClubConsts.SUB_POSITION_COUNT; oppDepthInt++)
                                {
                                    List<FightClubMobileUnit> oppHeroes = heroUnitsBySpawnLocation[GetOpponentTeam(teamInt), positionInt, oppDepthInt];
                                    if (oppHeroes != null)
                                    {
                                        foreach (FightClubMobileUnit ot in oppHeroes)
                                        {
                                            hero.AddTargetHero(ot);
                                        }
                                    }
                                }

                                hero.InitTargetWaypoint(waypoints[positionInt]);
                                hero.StartUnit();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the hero's talents whether this death will be followed by a revive.
        /// </summary>
        private static bool WillHeroRevive(BattleHeroMobileUnit pHero)
        {
            return pHero.TalentController.WillPlayReviveTalent();
        }

        /// <summary>
        /// A death that will be undone by a revive talent is not counted. The count covers both
        /// teams, so OnBattleEnd runs only when no hero on either side is left.
        /// </summary>
        private void OnHeroDeathHandler(AbstractBattleMobileUnit pUnit)
        {
            BattleHeroMobileUnit hero = pUnit as BattleHeroMobileUnit;
            if (hero != null && !WillHeroRevive(hero))
            {
                --totalAliveHeroCount;
                if(totalAliveHeroCount <= 0)
                {
                    // No base was destroyed, so IsPlayerWonBattle compares null with the
                    // opponent's base and the result is reported as Lost while that base exists.
                    OnBattleEnd(null);
                }
            }
        }


        /// <summary>
        /// Each team's base HP is four times the total HP of that team's heroes. Example: heroes
        /// with 500, 300 and 200 HP give 1000, so the base gets 4000.
        /// </summary>
        private void SetBuildingHp()
        {
            for(int teamInt=0; teamInt < FightClubConsts.TEAM_COUNT; teamInt++)
            {
                float hp = 0.0f;
                for(int positionInt=0; positionInt < FightClubConsts.DEPLOYMENT_POSITION_COUNT; positionInt++)
                {
                    for (int depthInt = 0; depthInt < FightClubConsts.SUB_POSITION_COUNT; depthInt++)
                    {
                        if (heroUnitsBySpawnLocation[teamInt, positionInt, depthInt] != null)
                        {
                            for (int i = 0; i < heroUnitsBySpawnLocation[teamInt, positionInt, depthInt].Count; i++)
                            {
                                FightClubMobileUnit hero = heroUnitsBySpawnLocation[teamInt, positionInt, depthInt][i];
                                hp += hero.HeroData.HP;
                            }
                        }
                    }
                }

                float buildingHp = hp * 4.0f;
                buildingBases[teamInt].SetBaseHP(buildingHp);
            }
        }


        /// <summary>
        /// Removes the placement markers once the fight starts: every lane waypoint object, and for
        /// each team and lane the parent of the depth-0 spawn marker. Every team and lane must have
        /// a depth-0 marker with a parent, or this loop fails.
        /// </summary>
        private void ClearSetupObjects()
        {
            foreach(Transform trans in waypointTransforms)
            {
                GameObject.Destroy(trans.gameObject);
            }

            for(int teamInt=0; teamInt < FightClubConsts.TEAM_COUNT; teamInt++)
            {
                for(int positionInt=0; positionInt < FightClubConsts.DEPLOYMENT_POSITION_COUNT; positionInt++)
                {
                    GameObject.Destroy(spawnLocations[teamInt, positionInt, 0].transform.parent.gameObject); // parent will be the lane gameobject
                }
            }
        }


        /// <summary>
        /// Writes each team's heroes by lane and depth to the Unity log, then the team's base HP as
        /// set by SetBuildingHp.
        /// </summary>
        private void LogInitialFightClubSetup()
        {
            for (int teamInt=0; teamInt < FightClubConsts.TEAM_COUNT; teamInt++)
            {
                FightClubConsts.Team team = (FightClubConsts.Team)teamInt;
                Debug.Log(team + " Fight Club Heroes");
                for(int positionInt=0; positionInt < FightClubConsts.DEPLOYMENT_POSITION_COUNT; positionInt++)
                {
                    FightClubConsts.DeploymentPosition position = (FightClubConsts.DeploymentPosition)positionInt;
                    for (int depthInt = 0; depthInt < FightClubConsts.SUB_POSITION_COUNT; depthInt++)
                    {
                        FightClubConsts.SubPosition depth = (FightClubConsts.SubPosition)depthInt;
                        Debug.Log(position + " " + depth + " Heroes");
                        if (heroUnitsBySpawnLocation[teamInt, positionInt, depthInt] != null)
                        {
                            for (int i = 0; i < heroUnitsBySpawnLocation[teamInt, positionInt, depthInt].Count; i++)
                            {
                                FightClubMobileUnit hero = heroUnitsBySpawnLocation[teamInt, positionInt, depthInt][i];
                                hero.SceneObject.SetActive(true);
                                Debug.Log(hero.HeroData.Name + ", Type " + hero.HeroTypeId + ", Hp " + hero.MaxHealth + ", Level " + hero.Level + ", Skill " +
                                    hero.SkillLevel + ", Talent " + hero.TalentId);
                            }
                        }
                    }
                }
                Debug.Log(team + " Base Hp" + buildingBases[teamInt].MaxHealth);
            }
        }

        /// <summary>
        /// Takes part in the battle only once after the start. The first destroyed base ends the
        /// battle, is kept for OnCameraFocused, and its result is posted as PRE_END_BATTLE; later
        /// calls are ignored. The handler unsubscribes itself from that building's event first.
        /// </summary>
        public void OnPreBattleEnd(BattleBuildingEntity pBuildingEntity)
        {
            pBuildingEntity.BuildingDestroyed -= OnPreBattleEnd;
            if (IsBattleStarted)
            {
                if(firstDestroyedBase == null)
                {
                    FinishBattle();
                    firstDestroyedBase = pBuildingEntity;
                    NotificationCenter.Instance.Notify(FightClubContextNotification.PRE_END_BATTLE, IsPlayerWonBattle(pBuildingEntity) ? FightClubBattleResult.Won : FightClubBattleResult.Lost);
                }
            }
        }

        /// <summary>
        /// Does nothing unless OnPreBattleEnd has recorded a destroyed base; otherwise the building
        /// manager is told about that base.
        /// </summary>
        public void OnCameraFocused()
        {
            if (firstDestroyedBase != null)
            {
                ((FightClubBuildingManager)BuildingManager).OnBaseDestroyed(firstDestroyedBase);
            }
        }


        /// <summary>
        /// Runs when a base is destroyed or when all heroes are dead (with null). It unsubscribes
        /// itself from the manager's event and posts END_BATTLE; FinishBattle is skipped if the
        /// battle is no longer running.
        /// </summary>
        private void OnBattleEnd(BattleBuildingEntity pBuildingEntity)
        {
            BuildingManager.BuildingDestroyed -= OnBattleEnd;
            if (IsBattleStarted)
            {
                FinishBattle();
            }

            NotificationCenter.Instance.Notify(FightClubContextNotification.END_BATTLE, IsPlayerWonBattle(pBuildingEntity) ? FightClubBattleResult.Won : FightClubBattleResult.Lost);
            MonoBehaviourUtility.Instance.StartCoroutine(ShowFightClubBattleResult(IsPlayerWonBattle(pBuildingEntity)));
        }

        /// <summary>
        /// Leaving during a running battle counts as a loss; leaving before the start does nothing
        /// here.
        /// </summary>
        private void OnExitBattle()
        {
            if (IsBattleStarted)
            {
                FinishBattle();
                NotificationCenter.Instance.Notify(FightClubContextNotification.END_BATTLE, FightClubBattleResult.Lost);
                MonoBehaviourUtility.Instance.StartCoroutine(ShowFightClubBattleResult(false));
            }
        }


        /// <summary>
        /// Waits before opening the result window: 2 seconds after a win, 1 second after a loss.
        /// The window gets 1 for a win and 0 for a loss.
        /// </summary>
        private IEnumerator ShowFightClubBattleResult(bool pIsBattleWon)
        {
            float waitingTime = pIsBattleWon ? 2.0f : 1.0f;
            yield return new WaitForSeconds(waitingTime);
            int winFlag = pIsBattleWon ? 1 : 0;
            UI.FightClubBattleResult.OpenWindow(winFlag, 1);
        }


        /// <summary>
        /// The player wins only if the destroyed base is the opponent's base; any other base, or
        /// null, counts as a loss.
        /// </summary>
        public bool IsPlayerWonBattle(BattleBuildingEntity pDestroyedBase)
        {
            return pDestroyedBase == buildingBases[GetOpponentTeam((int)playerTeam)];
        }
        
        public BattleBuildingEntity GetOwnBase(FightClubConsts.Team pTeam)
        {
            return buildingBases[(int)pTeam];
        }

        public BattleBuildingEntity GetOpponentBase(FightClubConsts.Team pTeam)
        {
            return buildingBases[GetOpponentTeam((int)pTeam)];
        }

        /// <summary>
        /// Flips the lowest bit, so team 0 maps to 1 and team 1 maps to 0.
        /// </summary>
        private static int GetOpponentTeam(int pTeamInt)
        {
            return pTeamInt ^ 1;
        }

        /// <summary>
        /// Uses the marker's position and, if the marker has a BoxCollider, moves each new hero
        /// sideways along z so that heroes alternate around the centre. The steps are one third of
        /// the collider's half-width (extents.z). Example with extents.z = 3: pending 0 gives
        /// offset 0, 1 gives -1, 2 gives +1, 3 gives -2, and 4 gives +2.
        /// </summary>
        private Vector3 GetPositionInSpawnLocation(FightClubConsts.Team pTeam, FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth)
        {
            GameObject spawnLocation = GetSpawnLocation(pTeam, pLane, pDepth);
            Vector3 spawnPosition = spawnLocation.transform.position;
            BoxCollider spawnLocationCollider = spawnLocation.GetComponent<BoxCollider>();

            if(spawnLocationCollider != null)
            {
                // Reads the number of positions already given out in this slot, then reserves the
                // next one straight away so that two requests in a row get different positions.
                int pending = pendingHeroCountBySpawnLocation[(int)pTeam, (int)pLane, (int)pDepth];
                pendingHeroCountBySpawnLocation[(int)pTeam, (int)pLane, (int)pDepth]++;
                bool even = pending % 2 == 0;
                // The odd and even counts share one distance step, so heroes 1 and 2 are mirrored,
                // and so are heroes 3 and 4.
                int halfPending = (int)Math.Ceiling(pending / 2.0f);

                float width = (float)spawnLocationCollider.bounds.extents.z;
                float oneThirdWidth = width/3;
                float horizontalPosition = oneThirdWidth * halfPending;
                horizontalPosition = even ? horizontalPosition : -horizontalPosition;

                Vector3 offset = new Vector3(0, 0, horizontalPosition);
                spawnPosition += offset;
            }
            return spawnPosition;
        }


        /// <summary>
        /// Includes inactive children. Each marker fills the table slot named by its own team, lane
        /// and depth, and a later marker for the same slot replaces an earlier one.
        /// </summary>
        private void FindAllSpawnLocations(GameObject spawnLocationParent)
        {
            SpawnLocation[] spawnLocations = spawnLocationParent.GetComponentsInChildren<SpawnLocation>(true);
            for(int i=0; i < spawnLocations.Length; i++)
            {
                FightClubConsts.Team team = spawnLocations[i].GetTeam();
                FightClubConsts.DeploymentPosition position = spawnLocations[i].GetLane();
                FightClubConsts.SubPosition depth = spawnLocations[i].GetDepth();
                SetSpawnLocation(team, position, depth, spawnLocations[i].gameObject);
            }
        }


        private void SetSpawnLocation(FightClubConsts.Team pTeam, FightClubConsts.DeploymentPosition pPosition, FightClubConsts.SubPosition pDepth, GameObject pSpawnLocation)
        {
            int teamInt = (int)pTeam;
            int positionInt = (int)pPosition;
            int depthInt = (int)pDepth;
            spawnLocations[teamInt, positionInt, depthInt] = pSpawnLocation;
        }

        private GameObject GetSpawnLocation(FightClubConsts.Team pTeam, FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth)
        {
            int teamInt = (int)pTeam;
            int laneInt = (int)pLane;
            int depthInt = (int)pDepth;
            return spawnLocations[teamInt, laneInt, depthInt];
        }


        /// <summary>
        /// Registers a battle building at the tile of each BaseLocation and stores it under that
        /// location's team; if two locations share a team, the one found later is kept.
        /// </summary>
        private void SetBaseLocations(GameObject pParent)
        {
            FightClubBuildingManager fightClubBuildingManager = (FightClubBuildingManager)BuildingManager;
            BaseLocation[] baseLocations = pParent.GetComponentsInChildren<BaseLocation>(true);
            foreach (BaseLocation baseLocation in baseLocations)
            {
                Point2D baseCoord = GridUtil.WorldPointToTileCoord(baseLocation.transform.position, GroundGrid, false, Vector3.zero);
                // The tile coordinates are narrowed to ushort, so they must fit between 0 and
                // 65535.
                FightClubBuildingEntity linkedBase = fightClubBuildingManager.RegisterBaseBuilding(1000, 0, (int)baseLocation.GetTeam(), 0, (ushort)baseCoord.x, (ushort)baseCoord.y, baseLocation.gameObject);
                buildingBases[(int)baseLocation.GetTeam()] = linkedBase;
            }
        }

        /// <summary>
        /// Stores each WaypointLocation's tile and transform under its lane; if two waypoints share
        /// a lane, the one found later replaces the earlier one.
        /// </summary>
        private void SetWaypointLocations(GameObject pParent)
        {
            WaypointLocation[] waypointLocations = pParent.GetComponentsInChildren<WaypointLocation>(true);
            foreach (WaypointLocation waypointLocation in waypointLocations)
            {
                Point2D waypointCoord = GridUtil.WorldPointToTileCoord(waypointLocation.transform.position, GroundGrid, false, Vector3.zero);
                waypoints[(int)waypointLocation.GetLane()] = waypointCoord;
                waypointTransforms[(int)waypointLocation.GetLane()] = waypointLocation.transform;
            }
        }
    }
}
