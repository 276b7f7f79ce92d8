/*
 * Test harness that loads scenes additively, spawns a grid of one chosen asset and fires hero
 * skills at a target soldier. It also shows loading times and memory figures. Awake loads the
 * scenes and creates the battle pool. OnEnable waits for game data, then builds the hero list the
 * GUI picks from. Choosing an entry or having a start prefab calls Reload, which clears the grid,
 * respawns it and loads the target once. The Spawn Skill button uses the first spawned instance as
 * caster against that target.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

using JALVEDOR.Asset;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.AI;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;


public class SkillTestScene : MonoBehaviour
{
    private enum AssetType
    {
        Building,
        Hero,
        Soldier
    }

    /// <summary>
    /// size scales the grid cell spacing in SpawnInGrid.
    /// </summary>
    [System.Serializable]
    private class AssetEntry
    {
        public AssetType type;
        public int id;
        public int level;
        public int size;
        public string name;
    }


    /// <summary>
    /// Scenes added on top of this one in Awake, in list order.
    /// </summary>
    [SerializeField] string[] _scenesToLoad;
    /// <summary>
    /// When set, the first spawn uses this prefab; it is then cleared so later reloads use
    /// _spawnInAsset.
    /// </summary>
    [SerializeField] GameObject _spawnInPrefab;
    [SerializeField] AssetEntry _spawnInAsset;
    [SerializeField] int _numberToSpawn;
    [SerializeField] GUIText _performanceSummary;
    [SerializeField] bool _enableGUI;
    
    // Battle data
    BetterList<GameObject> _instances;
    /// <summary>
    /// One entry per run of hero data sharing an asset name, built after game data loads.
    /// </summary>
    BetterList<AssetEntry> _assets;
    /// <summary>
    /// Rebuilt on every spawn and also handed to the test target unit.
    /// </summary>
    Grid _grid;
    /// <summary>
    /// Loaded once and kept across reloads.
    /// </summary>
    GameObject _targetUnit;
    
    // GUI Data
    Rect _buttonRect;
    Rect _unitListRect;
    Rect _unitListSizeRect;
    Vector2 _unitListScrollPosition;
    string[] _assetNames;

    /// <summary>
    /// Gains a line per scene and per spawn and is never cleared, so the report grows with each
    /// reload.
    /// </summary>
    StringBuilder _loadingSummary = new StringBuilder(1024);
    StringBuilder _finalSummary = new StringBuilder(2048);

    /// <summary>
    /// Starting at -1 means picking the first entry still counts as a change.
    /// </summary>
    int _selectedAsset = -1;
    bool _showSelectAsset;
    

    void Awake()
    {
        AssetManager.LoadDefaultIndex();

        foreach (string sceneName in _scenesToLoad)
        {
            // realtimeSinceStartup is wall-clock time, so the figure is unaffected by time scale.
            float startTime = Time.realtimeSinceStartup;
            Application.LoadLevelAdditive(sceneName);
            float loadTime = Time.realtimeSinceStartup - startTime;
            // Times print with three decimals, e.g. 0.123 seconds as ".123" because of the "#"
            // format.
            _loadingSummary.Append("Scene '" + sceneName + "': " + loadTime.ToString("#.000") + "\n");
        }

        // The asset list fills a 300-pixel column on the right edge at full screen height.
        _unitListRect = new Rect(Screen.width - 300f, 0f, 300f, Screen.height);
        _unitListScrollPosition = Vector2.zero;
        _buttonRect = new Rect(100f, 600f, 100f, 30f);
        // All GUI calls use fixed rectangles, so the layout pass is switched off.
        useGUILayout = false;

        Profiler.enabled = true;
        // The battle settings each unit's debug logger reads; those the game made already stay.
        BattleSettingsData.Create();
        // The pool lives under this object and is needed by the skill effects fired later.
        BattlePool.Create(gameObject);
    }
    
    void OnEnable()
    {
        // Everything below runs only once game data has finished loading.
        GameData.Instance.LoadAsynchronous(delegate
        {
            _assets = new BetterList<AssetEntry>();
            
            string previousHeroName = string.Empty;
            foreach (JALVEDOR.CCMafia.Data.HeroData data in GameData.Instance.HeroData.GetHeroData())
            {
                // Only adjacent rows with the same asset name are merged, keeping the first row's
                // id and level. Names A, A, B, A give three entries: A, B, A.
                if (data.AssetName != previousHeroName)
                {
                    AssetEntry entry = new AssetEntry()
                    {
                        type = AssetType.Hero,
                        id = data.Id,
                        level = data.NeedLvl,
                        name = data.AssetName,
                        size = 1
                    };
                    _assets.Add(entry);
                    previousHeroName = data.AssetName;
                }
            }
            _assetNames = new string[_assets.size];
            for (int i = 0; i < _assets.size; ++i)
            {
                AssetEntry entry = _assets[i];
                // For example, "Thug(Id: 3 Lvl: 1)".
                _assetNames[i] = entry.name + "(Id: " + entry.id + " Lvl: " + entry.level + ")";
            }
            // The scroll content is 24 pixels per entry and 16 pixels narrower than the panel.
            _unitListSizeRect = new Rect(0f, 0f, _unitListRect.width - 16, _assets.size * 24f);

            if (_spawnInPrefab)
            {
                Reload();
                _spawnInPrefab = null;
            }

            Application.targetFrameRate = 120;
        });
    }

    /// <summary>
    /// Replaces the current grid and makes sure a target exists. It runs at start when a prefab is
    /// set and after each list selection.
    /// </summary>
    void Reload()
    {
        if (_instances == null)
        {
            _instances = new BetterList<GameObject>();
        }
        for (int i = 0; i < _instances.size; ++i)
        {
            // Only instances already in the list are destroyed; loads still pending add themselves
            // later.
            Destroy(_instances[i].gameObject);
        }
        _instances.Clear();
        SpawnInGrid();

        if (_targetUnit == null)
        {
            // The target is soldier id 10 at level 2, placed 5 units along z once loaded.
            SoldierAssetManager.Instance.GetSoldier(
                10, 2,
                GameAssetContext.Base,
                delegate(GameObject result, MobileUnitAssetManager.LoadedUnitInfo info)
                {
                    _targetUnit = result;
                    _targetUnit.transform.position = new Vector3(0f, 0f, 5f);
                }
            );
        }
    }

    /// <summary>
    /// Lays out up to _numberToSpawn instances in rows of ceil(sqrt n) columns, as many as needed. For n
    /// = 10: root 3.16, so 3 rows of 4 slots, stopping after the tenth.
    /// </summary>
    void SpawnInGrid()
    {
        string nameOfInstance = string.Empty;
        // After scaling, the cell is (size, size, 0), so size 2 gives 2 by 2 cells.
        Vector3 unitGrid = new Vector3(0.5f, 0.5f, 0f);
        unitGrid *= _spawnInAsset.size * 2f;
        _grid = new Grid(new Point2D(84, 84), unitGrid, Vector3.zero);
        float rootOfInstances = Mathf.Sqrt(_numberToSpawn);
        int ceilOfInstances = Mathf.CeilToInt(rootOfInstances);

        // Moves the cell depth from y to z so the centring offset lies on the ground plane.
        unitGrid.z = unitGrid.y;
        unitGrid.y = 0f;
        // Pulls the block back by half its width to centre it on the origin. This uses the square
        // root, not the column count: for 9 units of size 1 the shift is -(origin + (1.5, 0,
        // 1.5)).
        Vector3 shift = -(_grid.WorldOrigin + unitGrid * rootOfInstances * 0.5f);

        float startTime = Time.realtimeSinceStartup;
        int spawnedInstances = 0;

        for (int y = 0; y < ceilOfInstances; ++y)
        {
            for (int x = 0; x < ceilOfInstances; ++x)
            {
                // Rows come first in the point, then columns.
                Point2D point = new Point2D(y, x);
                Vector3 position = GridUtil.TileCoordToWorldPoint(point, _grid, false, shift);
                // A prefab is placed at once; assets load through managers and are positioned in
                // the callback.
                if (_spawnInPrefab)
                {
                    GameObject instance = (GameObject)Instantiate(_spawnInPrefab, position, Quaternion.identity);
                    _instances.Add(instance);
                }
                else
                {
                    // position is declared inside the loop, so each callback keeps its own tile's
                    // position.
                    System.Action<GameObject> postLoadCallback = delegate(GameObject go)
                    {
                        go.transform.position = position;
                        _instances.Add(go);
                    };

                    switch (_spawnInAsset.type)
                    {
                        case AssetType.Building:
                            BuildingAssetManager.Instance.GetBuilding(_spawnInAsset.id, _spawnInAsset.level,
                                GameAssetContext.Base, postLoadCallback);
                            break;
                        case AssetType.Hero:
                            HeroAssetManager.Instance.GetHero(_spawnInAsset.id, _spawnInAsset.level,
                                GameAssetContext.Base,
                                delegate(GameObject go, MobileUnitAssetManager.LoadedUnitInfo pInfo)
                                {
                                    postLoadCallback(go);
                                }
                            );
                            break;
                        case AssetType.Soldier:
                            SoldierAssetManager.Instance.GetSoldier(_spawnInAsset.id, _spawnInAsset.level,
                                GameAssetContext.Base,
                                delegate(GameObject go, MobileUnitAssetManager.LoadedUnitInfo pInfo)
                                {
                                    postLoadCallback(go);
                                }
                            );
                            break;
                    }
                }
                // Both loops stop as soon as the count reaches _numberToSpawn, leaving the last
                // row partly filled.
                ++spawnedInstances;
                if (spawnedInstances >= _numberToSpawn)
                {
                    break;
                }
            }
            if (spawnedInstances >= _numberToSpawn)
            {
                break;
            }
        }
        // Measures the loop itself; objects that arrive later through load callbacks are not
        // timed.
        float loadTime = Time.realtimeSinceStartup - startTime;
        if (_spawnInPrefab)
        {
            nameOfInstance = _spawnInPrefab.name;
        }
        else
        {
            nameOfInstance = _spawnInAsset.name;
        }
        _loadingSummary.Append("Spawning " + _numberToSpawn + " of '" + nameOfInstance + "': " + loadTime.ToString("#.000") + "\n");
    }

    /// <summary>
    /// Rebuilds the on-screen report each frame from the loading log plus four current Profiler
    /// memory figures.
    /// </summary>
    void Update()
    {
        _finalSummary.Clear();
        _finalSummary.Append(_loadingSummary);
        _finalSummary.AppendFormat("MonoHeapSize: {0}\nMonoUsedSize: {1}\nTotalAllocated: {2}\nTotalReserved: {3}\n",
            Profiler.GetMonoHeapSize(),
            Profiler.GetMonoUsedSize(),
            Profiler.GetTotalAllocatedMemory(),
            Profiler.GetTotalReservedMemory());
        _performanceSummary.text = _finalSummary.ToString();
    }

    void OnGUI()
    {
        if (!_enableGUI)
        {
            return;
        }
        // No GUI is drawn until OnEnable has built the name list.
        if (_assetNames == null)
        {
            return;
        }
        if (_showSelectAsset)
        {
            SelectNewAssetGUI();
        }
        else
        {
            // The button covers the same panel the list will occupy.
            if (GUI.Button(_unitListRect, "Select New Asset"))
            {
                _showSelectAsset = true;
            }
        }

        if (GUI.Button(_buttonRect, "Spawn Skill"))
        {
            SpawnHeroSkill();
        }
    }

    /// <summary>
    /// Shows one toggle per asset in a scrolling single column.
    /// </summary>
    void SelectNewAssetGUI()
    {
        _unitListScrollPosition = GUI.BeginScrollView(_unitListRect, _unitListScrollPosition, _unitListSizeRect);
        int selected = GUI.SelectionGrid(_unitListSizeRect, _selectedAsset, _assetNames, 1, GUI.skin.toggle);
        GUI.EndScrollView();

        // Choosing a different entry swaps the spawn asset, closes the list and respawns; clicking
        // the current entry keeps the list open.
        if (selected != _selectedAsset)
        {
            _selectedAsset = selected;
            _spawnInAsset = _assets[selected];

            _showSelectAsset = false;
            Reload();
        }
    }

    /// <summary>
    /// Needs at least one spawned instance carrying MobileUnitSkillEffectPlayer, and a loaded
    /// target.
    /// </summary>
    void SpawnHeroSkill()
    {
        BattleMobileTestUnit target = new BattleMobileTestUnit(_targetUnit, _grid);
        MobileUnitSkillEffectPlayer caster = _instances[0].GetComponent<MobileUnitSkillEffectPlayer>();

        // Triggers the cast effects with an empty skill data object before the skills are applied.
        caster.OnSkillFired(new JALVEDOR.CCMafia.Data.HeroSkillData());

        List<IAttackableEntity> entities = new List<IAttackableEntity>();
        entities.Add(target);

        HeroSkillEnhancementData enhancementData = new HeroSkillEnhancementData();
        caster.FireEnhancementSkill(enhancementData, entities, null);

        HeroSkillTimedDamageData damageData = new HeroSkillTimedDamageData();
        // The damage skill is set to 12 repeats with an Interval of 500.
        damageData.Interval = 500;
        damageData.RepeatCount = 12;
        caster.FireTimeDamageSkill(damageData, entities, null);
    }

    /// <summary>
    /// Minimal battle unit wrapping the target object. Combat calls do nothing and stats return
    /// fixed values, so skills can target it without game logic.
    /// </summary>
    public class BattleMobileTestUnit : AbstractBattleMobileUnit
    {
        public BattleMobileTestUnit(GameObject pSceneObject, Grid pGroundGrid) : base(pSceneObject, pGroundGrid)
        {
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void HitTarget(IAttackableEntity pEntity)
        {
        }

        public override void ReceiveDamage(Damage pDamage)
        {
        }

        public override void FacePoint(Point2D pPoint, System.Action pCallback)
        {
        }

        public override string DebugName
        {
            get { return string.Empty; }
        }

        public override float Range
        {
            // A fixed range of 100 with no attack power.
            get { return 100f; }
        }

        public override float DamageAbsorption
        {
            get { return 0f; }
        }

        public override float AttackInterval
        {
            get { return 0f; }
        }

        public override JALVEDOR.CCMafia.Data.UnitType MoveType
        {
            get { return JALVEDOR.CCMafia.Data.UnitType.Any; }
        }

        public override JALVEDOR.CCMafia.Data.UnitType AttackTargetType
        {
            get { return JALVEDOR.CCMafia.Data.UnitType.Any; }
        }

        public override bool IsDefender
        {
            get { return false; }
        }

        public override JALVEDOR.CCMafia.AI.NavGridEnvironment NavEnvironment
        {
            get { return null; }
        }

        public override float AttackPower
        {
            get { return 0f; }
        }

        public override JALVEDOR.CCMafia.Data.AttackType AttackType
        {
            get { return JALVEDOR.CCMafia.Data.AttackType.Hero; }
        }

        public override JALVEDOR.CCMafia.Data.DefenseType DefenseType
        {
            get { return JALVEDOR.CCMafia.Data.DefenseType.Hero; }
        }

        public override JALVEDOR.CCMafia.Skill.IAttributeModifier AttributeModifier
        {
            // No attribute modifier, so attribute-change effects are not driven through this unit.
            get { return null; }
        }

        public override float BaseMaxHealth
        {
            get { return 0f; }
        }

        public override void UpdateSharedData()
        {
        }

        public override void HideUnit()
        {
            // Hiding only deactivates the scene object.
            this.SceneObject.SetActive(false);
        }
    }
}
