/*
 * Loads a set of scenes additively, builds a catalogue of buildings, soldiers and heroes from game
 * data, and spawns many copies of one prefab or catalogued asset in a grid to measure cost.
 * OnEnable starts the data load, and its callback fills _assets and _assetNames and does the first
 * spawn through Reload and SpawnInGrid. Timings are collected once into _loadingSummary, while
 * Update rewrites the on-screen text every frame with that log plus current Profiler memory
 * figures. An optional right-side list lets the user pick another asset, which triggers Reload.
 * The static Loaded event fires when the catalogue is ready.
 */
using System;
using System.Text;

using UnityEngine;

using JALVEDOR.Asset;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Asset;

namespace JALVEDOR {
	using BuildingAssetManager = JALVEDOR.CCMafia.Asset.BuildingAssetManager;

	public class PerformanceTestScene : MonoBehaviour {

		public static event Action Loaded;

		private enum AssetType {
			Building,
			Hero,
			Soldier,
		};

		/// <summary>
		/// One spawnable asset: size sets the grid tile size in SpawnInGrid, and name is used in
		/// the selection list and the spawn summary.
		/// </summary>
		[Serializable]
		private class AssetEntry {
			public AssetType type;
			public int id;
			public int level;
			public int size;
			public string name;
		}

		
		[SerializeField]
		private string[] _scenesToLoad;
		
		[SerializeField]
		private GameObject _spawnInPrefab;
		
		[SerializeField]
		private AssetEntry _spawnInAsset;
		
		[SerializeField]
		private int _numberToSpawn;
		
		[SerializeField]
		private GUIText _performanceSummary;

		[SerializeField]
		private bool _enableGUI;
		
		/// <summary>
		/// Created lazily in Reload; it holds every spawned object so the next Reload can destroy
		/// them.
		/// </summary>
		private BetterList<GameObject> _instances;
		
		private StringBuilder _loadingSummary = new StringBuilder(1024);
		/// <summary>
		/// Rebuilt every frame in Update from _loadingSummary, which only grows.
		/// </summary>
		private StringBuilder _finalSummary = new StringBuilder(2048);
		
		private BetterList<AssetEntry> _assets;
		
		private Rect _buttonRect;
		private Rect _unitListRect;
		private Rect _unitListSizeRect;
		private Vector2 _unitListScrollPosition;
		private string[] _assetNames;
		/// <summary>
		/// Starts at -1 so no row is selected and the first row the user picks always counts as a
		/// change.
		/// </summary>
		private int _selectedAsset = -1;
		private bool _showSelectAsset;

		

		private void Awake()
		{
			// always load the index first
			AssetManager.LoadDefaultIndex();
			
			foreach (string scene in _scenesToLoad)
			{
				// Time.realtimeSinceStartup measures wall-clock time; the "#.000" format writes
				// 0.25 as ".250".
				float startTime = Time.realtimeSinceStartup;
				
				Application.LoadLevelAdditive(scene);
				
				float time = Time.realtimeSinceStartup - startTime;
				_loadingSummary.Append(string.Format("Scene '{0}': {1}\n", scene, time.ToString("#.000")));
			}
			
			// The 300-pixel panel takes the full height along the right screen edge; the button
			// and the scroll list share this rect.
			_unitListRect = new Rect(Screen.width - 300.0f, 0.0f, 300.0f, Screen.height);
			
			_unitListScrollPosition = Vector2.zero;
			
			useGUILayout = false;
			Profiler.enabled = true;
		}

		private void OnEnable()
		{

			// The callback runs once game data is available, and everything that depends on the
			// catalogue waits on it.
			GameData.Instance.LoadAsynchronous(
				delegate()
				{
				_assets = new BetterList<AssetEntry>();
				
				var buildingIds = GameData.Instance.BuildingData.GetBuildingIds();
				foreach (var buildingId in buildingIds)
				{
					var building = GameData.Instance.BuildingData.GetBaseBuildingDataById(buildingId);
					var assetName = building.AssetName;
					// A building with LevelCount 5 yields entries for levels 1 to 4; type is left
					// unset, so it defaults to Building, the first enum value.
					for (int level = 1; level < building.LevelCount(); level++) // level 0 doesn't have an asset
					{
						var asset = new AssetEntry() { id = buildingId, level = level, name = assetName, size = building.Size };
						_assets.Add(asset);
					}
				}
				
				// add soldiers
				foreach (var soldierData in GameData.Instance.SoldierData.SoldierData)
				{
					var asset = new AssetEntry() {
						type = AssetType.Soldier,
						id = soldierData.Id,
						level = 1,
						name = soldierData.AssetName,
						size = 1
					};
					_assets.Add(asset);
				}
				
				// add heros 
				string lastAssetName = string.Empty;
				foreach (var heroData in GameData.Instance.HeroData.GetHeroData())
				{
					// Only the previous hero's asset name is compared, so only runs of adjacent
					// heroes sharing an asset collapse to the first one.
					if (heroData.AssetName != lastAssetName)
					{
						var asset = new AssetEntry() {
							type = AssetType.Hero,
							id = heroData.Id,
							level = heroData.NeedLvl,
							name = heroData.AssetName,
							size = 1
						};
						_assets.Add(asset);
						lastAssetName = heroData.AssetName;
					}
				}
				
				_assetNames = new string[_assets.size];
				for (int i = 0; i < _assets.size; i++) {
					var asset = _assets[i];
					// Labels look like "Name(Id: 3 Lvl: 1)" and line up index for index with
					// _assets, which SelectNewAssetGUI relies on.
					_assetNames[i] = asset.name + "(Id: " + asset.id + " Lvl: " + asset.level + ")";
				}
				
				// Content height gives each row 24 pixels, and the width leaves 16 pixels of the
				// panel free.
				_unitListSizeRect = new Rect(0.0f, 0.0f, _unitListRect.width - 16.0f, _assets.size * 24.0f);
				
				if (_spawnInPrefab)
				{
					Reload();
					
					// prevent SpawnIn from being used so that changes to SpawnIn from the inspector don't affect the result
					_spawnInPrefab = null;
				}
				
				// Application.targetFrameRate limits the frame rate; 120 caps it at 120 frames per
				// second.
				Application.targetFrameRate = 120;
				

				if (Loaded != null)
				{
					Loaded();
				}	
			}
			);
		}

		private void Reload()
		{
			if (_instances == null)
			{
				_instances = new BetterList<GameObject>();
			}
			
			// Previous instances are destroyed before the list is cleared and the grid is
			// refilled.
			for (int i = 0; i < _instances.size; i++)
			{
				Destroy(_instances[i].gameObject);
			}
			
			_instances.Clear();
			
			SpawnInGrid();
		}
		
		private void SpawnInGrid()
		{	
			string spawnInName = string.Empty;
			
			Vector3 maxTileSize = new Vector3(0.5f, 0.5f, 0.0f); // technically z should be the same as y here
			// Half a unit times twice the asset size gives a tile edge equal to size, so size 3
			// gives (3, 3, 0).
			maxTileSize *= _spawnInAsset.size * 2.0f;
			
			Grid performanceGrid = new Grid(new Point2D(84, 84), maxTileSize, Vector3.zero);
			
			float sqrt = Mathf.Sqrt(_numberToSpawn);
			int numWide = Mathf.FloorToInt(sqrt);
			// For 10 objects, sqrt is about 3.16, so numWide is 3 and numTall is ceil(10/3) = 4;
			// this gives 12 slots, and the break stops at 10. Max(…, 1) keeps the divisor non-zero
			// when fewer than one object is requested, in which case numWide is 0 and nothing
			// spawns.
			int numTall = Mathf.CeilToInt((float)_numberToSpawn / Mathf.Max(numWide, 1));
			
			// this is a weird thing to do...
			maxTileSize.z = maxTileSize.y;
			maxTileSize.y = 0.0f;
			
			// The size moved into z puts the offset on the XZ plane, and subtracting half of sqrt
			// tiles centres the block on the world origin.
			Vector3 offset = -(performanceGrid.WorldOrigin + (maxTileSize * sqrt * 0.5f));
			
			float startTime = Time.realtimeSinceStartup;
			
			int numSpawned = 0;
			for (int i = 0; i < numWide; i++)
			{
				for (int j = 0; j < numTall; j++)
				{
					Point2D coord = new Point2D(i, j);
					Vector3 position = GridUtil.TileCoordToWorldPoint(coord, performanceGrid, false, offset);
					
					if (_spawnInPrefab)
					{
						GameObject go = (GameObject)Instantiate(_spawnInPrefab, position, Quaternion.identity);
						_instances.Add(go);
					}
					else
					{
						// position is declared inside the loop body, so each closure captures its
						// own slot's position.
						Action<GameObject> postLoadCallback = delegate(GameObject gameObj) {
							gameObj.transform.position = position;
							_instances.Add(gameObj);
						};

						switch (_spawnInAsset.type)
						{
						case AssetType.Building:
							BuildingAssetManager.Instance.GetBuilding(_spawnInAsset.id, _spawnInAsset.level, GameAssetContext.Base, postLoadCallback);
							break;
						case AssetType.Hero:
							HeroAssetManager.Instance.GetHero(_spawnInAsset.id, _spawnInAsset.level, GameAssetContext.Base, delegate(GameObject go, MobileUnitAssetManager.LoadedUnitInfo pInfo) {
								postLoadCallback(go);
							});
							break;
						case AssetType.Soldier:
							SoldierAssetManager.Instance.GetSoldier(_spawnInAsset.id, _spawnInAsset.level, GameAssetContext.Base, delegate(GameObject go, MobileUnitAssetManager.LoadedUnitInfo pInfo) { 
								postLoadCallback(go);
							});
							break;
						}
					}
					
					// Counts requests issued, not objects finished loading.
					++numSpawned;
					
					if (numSpawned >= _numberToSpawn)
					{
						break;
					}
				}
				
				if (numSpawned >= _numberToSpawn)
				{
					break;
				}
			}
			
			float time = Time.realtimeSinceStartup - startTime;
			
			// During the first Reload from OnEnable the prefab is still assigned, because OnEnable
			// clears it only after Reload returns.
			if (_spawnInPrefab)
			{
				spawnInName = _spawnInPrefab.name;
			}
			else {
				spawnInName = _spawnInAsset.name;
			}
			
			_loadingSummary.Append("Spawning " + _numberToSpawn + " of '" + spawnInName + "': " + time.ToString("#.000") + "\n");
		}
		
		private void Update()
		{
			_finalSummary.Clear();
			_finalSummary.Append(_loadingSummary);
			_finalSummary.AppendFormat("MonoHeapSize: {0}\nMonoUsedSize: {1}\nTotalAllocated: {2}\nTotalReserved: {3}\n",
			                           Profiler.GetMonoHeapSize(), Profiler.GetMonoUsedSize(), Profiler.GetTotalAllocatedMemory(), Profiler.GetTotalReservedMemory());
			
			_performanceSummary.text = _finalSummary.ToString();
		}

		void OnGUI()
		{
			if (!_enableGUI)
			{
				return;
			}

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
				// GUI.Button returns true only on the frame it is clicked, which switches OnGUI to
				// the selection list.
				_showSelectAsset = GUI.Button(_unitListRect, "Select New Asset");
			}
		}
		
		private void SelectNewAssetGUI()
		{
			_unitListScrollPosition = GUI.BeginScrollView(_unitListRect, _unitListScrollPosition, _unitListSizeRect);
			// SelectionGrid returns the index passed in until a row is clicked, so the block below
			// runs only on a real change.
			int selected = GUI.SelectionGrid(_unitListSizeRect, _selectedAsset, _assetNames, 1, GUI.skin.toggle);
			GUI.EndScrollView();
			
			if (selected != _selectedAsset)
			{
				_selectedAsset = selected;
				_spawnInAsset = _assets[selected];
				_showSelectAsset = false;
				Reload();
			}
		}
	}

}
