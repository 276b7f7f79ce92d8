// The scene and prefab placeholders: scenes, prefabs and art are not in the repository. For each
// scene the game loads, this builds only what the game's own code requires of it — the behaviours
// the code looks up or that announce themselves, and the loaded-notifications the contexts wait
// for — with a blank widget in each unset serialized field; a prefab placeholder gets the
// behaviours the code takes from it, a unit's animation asset the clips the code plays. Each entry
// cites the src line that requires it. Used by the host example and by the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using JALVEDOR.Animation;
using JALVEDOR.Animation.Serializer;
using JALVEDOR.CCMafia;
using JALVEDOR.CCMafia.Audio;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.NC;
using UnityEngine;

namespace Player
{
	public static class ScenePlaceholders
	{
		/// <summary>The first scene: DebugLoad.cs:352 loads it to start the game.</summary>
		public const string FIRST_SCENE = "GameLoadingScreen";

		static readonly Dictionary<string, Action<GameObject>> scenes = new Dictionary<string, Action<GameObject>>
		{
			// The starter that sat in this scene (DebugLoad.cs:352).
			{ "GameLoadingScreen", root => Add<GameStarter>(root) },
			// GameConnectManager.cs:156 loads it; GameConnectPop.cs:40-48 registers in Awake.
			{ "GameConnectPop", root => Add<GameConnectPop>(root) },
			// GameSceneContext.cs:116,134: a WorldCameraController under the logic root, on a camera
			// four parents deep (WorldCameraController.cs:97-101);
			// GameSceneContext.cs:117,144: the ground collider's object.
			{ "PlayerBasePage", root =>
				{
					Add<WorldCameraController>(CameraRig(root));
					GameObject ground = Child(root, "GroundCollider");
					Add<GroundCollider>(ground);
					Announce(root, "JALVEDOR.NC.Context.GameScene.LOGIC_SCENE_LOADED");
					Announce(ground, "JALVEDOR.NC.Context.GameScene.LOGIC_SCENE_GROUND_COLLIDER_LOADED");
				}
			},
			// GameSceneContext.cs:114: the environment announces itself.
			{ "PlayerBaseStage", root => Announce(root, "JALVEDOR.NC.Context.GameScene.ENVIRONMENT_LOADED") },
			// GameSceneContext.cs:115; SubsectionManager.cs:8-13 starts the WindowManager;
			// MainMenu.cs:45-79 is the HUD the base's buttons live on.
			{ "MainHud", root =>
				{
					Add<SubsectionManager>(root);
					Add<MainMenu>(root);
					Announce(root, "JALVEDOR.NC.Context.GameScene.LOGIC_MAINMENU_LOADED");
				}
			},
		};

		static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>
		{
			// MusicManager.cs:30-31 takes the music set from this prefab.
			{ "Prefabs/Audio/MusicSet", prefab => Add<MusicDataSet>(prefab) },
			// BuildingAssetManager.cs:104-106 loads each building as "<AssetName>_base_prefab".
			{ "Assets/Buildings/townhall_base_prefab.prefab", Building },
			{ "Assets/Buildings/heroaltar_base_prefab.prefab", Building },
			{ "Assets/Buildings/barrack_base_prefab.prefab", Building },
			{ "Assets/Buildings/goldmine_base_prefab.prefab", Mine },
			{ "Assets/Buildings/manamine_base_prefab.prefab", Mine },
			{ "Assets/Buildings/goldvault_base_prefab.prefab", Building },
			{ "Assets/Buildings/manavault_base_prefab.prefab", Building },
			{ "Assets/Buildings/archertower_base_prefab.prefab", Building },
			{ "Assets/Buildings/relichall_base_prefab.prefab", Building },
			{ "Assets/Buildings/wall_base_prefab.prefab", Building },
			{ "Assets/Buildings/herobase_base_prefab.prefab", Building },
			{ "Assets/Buildings/trainingcenter_base_prefab.prefab", Building },
			// A soldier: MobileUnitAssetManager.cs:36-42 sets up its MeshRenderer and MeshAnimator
			// (with the MeshFilter it requires, MeshAnimator.cs:61); BattleMobileUnitSpawner.cs:128
			// and MobileUnit.cs:28 take its PathFollower.
			{ "Assets/Units/thug_base_prefab.prefab", prefab => { Add<MeshAnimator>(prefab); Add<PathFollower>(prefab); } },
			// A hero the same way (HeroAssetManager.cs:47-51, HeroBaseUnitSpawner.cs:36-48).
			{ "Assets/Units/boss_base_prefab.prefab", prefab => { Add<MeshAnimator>(prefab); Add<PathFollower>(prefab); } },
			{ "Assets/Units/sniper_base_prefab.prefab", prefab => { Add<MeshAnimator>(prefab); Add<PathFollower>(prefab); } },
		};

		static readonly Dictionary<string, Func<byte[]>> textAssets = new Dictionary<string, Func<byte[]>>
		{
			// MobileUnitAssetManager.cs:65-67 reads the soldier's mesh animations from this asset.
			{ "Assets/Units/thug_animation.bytes", UnitAnimations },
			{ "Assets/Units/boss_animation.bytes", UnitAnimations },
			{ "Assets/Units/sniper_animation.bytes", UnitAnimations },
		};

		/// <summary>A building: its graphics (BuildingEntity.cs:94, used by BuildingGhostEntity.cs:138,151
		/// and PlayerBuildingEntity.cs:107), its input (BuildingGhostEntity.cs:34) and its selection
		/// graphics (PlayerBaseBuildingManager.cs:361).</summary>
		static void Building(GameObject pPrefab)
		{
			Add<BuildingEntityGraphics>(pPrefab);
			Add<BuildingEntityInput>(pPrefab);
			Add<SelectableBuildingGraphics>(pPrefab);
		}

		/// <summary>A mine also has the ready-to-collect marker (PlayerResourceFactoryBuildingEntity.cs:41-42)
		/// with the click relay it listens to (FactoryReadyToCollectNotificationGraphics.cs:39).</summary>
		static void Mine(GameObject pPrefab)
		{
			Building(pPrefab);
			Add<FactoryReadyToCollectNotificationGraphics>(pPrefab).delegateEvents = Add<UIDelegateEvents>(Child(pPrefab, "delegateEvents"));
		}

		/// <summary>Hands the engine stand-in the scene, prefab and text-asset builders.</summary>
		public static void Install()
		{
			PlayerLoop.SceneBuilder = Build;
			PlayerLoop.PrefabBuilder = BuildPrefab;
			PlayerLoop.TextAssetBuilder = pPath => textAssets.ContainsKey(pPath) ? textAssets[pPath]() : null;
		}

		/// <summary>A unit's animations: the clips the code plays — Idle (MobileUnitAssetManager.cs:42),
		/// Walk (MobileUnit.cs:102), Attack (WeaponAttackSynchronizer.cs:70), Die (UnitDyingState.cs:19)
		/// — ten frames each at 30 a second, with no mesh.</summary>
		static byte[] UnitAnimations()
		{
			MeshAnimationGroupSerializable group = new MeshAnimationGroupSerializable { fps = 30 };
			foreach (string clip in new[] { "Idle", "Walk", "Attack", "Die" })
			{
				group.animations.Add(new MeshAnimationSerializable { name = clip, frameCount = 10 });
			}
			MemoryStream stream = new MemoryStream();
			new MeshAnimationSerializer().Serialize(stream, group);
			return stream.ToArray();
		}

		static void BuildPrefab(string pPath, GameObject pPrefab)
		{
			Action<GameObject> build;
			if (prefabs.TryGetValue(pPath, out build))
			{
				build(pPrefab);
			}
		}

		/// <summary>Builds the named scene under a root named after it; a scene with no entry
		/// stays an empty root.</summary>
		public static void Build(string pSceneName)
		{
			GameObject root = new GameObject(pSceneName);
			root.SetActive(false);
			Action<GameObject> build;
			if (scenes.TryGetValue(pSceneName, out build))
			{
				build(root);
			}
			else
			{
				Debug.LogWarning("No placeholder for scene " + pSceneName);
			}
			root.SetActive(true);
			foreach (Action announce in pending)
			{
				announce();
			}
			pending.Clear();
		}

		static readonly List<Action> pending = new List<Action>();

		/// <summary>The scene's object announces itself once the scene is awake.</summary>
		static void Announce(GameObject pObject, string pKey)
		{
			pending.Add(() => NotificationCenter.Instance.Notify<GameObject>(pKey, pObject));
		}

		/// <summary>The world camera under its movement, perspective, rotation and zoom parents.</summary>
		static GameObject CameraRig(GameObject pRoot)
		{
			GameObject parent = pRoot;
			foreach (string name in new[] { "Movement", "PerspectiveOffset", "Rotation", "Zoom" })
			{
				parent = Child(parent, name);
			}
			GameObject camera = Child(parent, "WorldCamera");
			camera.AddComponent<Camera>();
			// GroundCollider.cs:31 places a new building through Camera.main.
			camera.tag = "MainCamera";
			return camera;
		}

		static GameObject Child(GameObject pParent, string pName)
		{
			GameObject child = new GameObject(pName);
			child.transform.parent = pParent.transform;
			return child;
		}

		/// <summary>Adds the behaviour to an object that is not active yet, and gives each unset
		/// serialized field a blank: an empty object, a blank engine or NGUI component on a
		/// child, an empty array, list or string. Awake runs when the scene activates.</summary>
		static T Add<T>(GameObject pObject) where T : Component
		{
			T component = pObject.AddComponent<T>();
			for (Type type = typeof(T); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsDefined(typeof(NonSerializedAttribute), false)
						&& field.GetValue(component) == null)
					{
						object blank = Blank(field, pObject);
						if (blank != null)
						{
							field.SetValue(component, blank);
						}
					}
				}
			}
			return component;
		}

		static object Blank(FieldInfo pField, GameObject pOwner)
		{
			Type type = pField.FieldType;
			if (type == typeof(string))
			{
				return "";
			}
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(type);
			}
			if (type == typeof(GameObject))
			{
				return Child(pOwner, pField.Name);
			}
			if (type == typeof(Transform))
			{
				return Child(pOwner, pField.Name).transform;
			}
			bool widget = type.Assembly == typeof(GameObject).Assembly || type.Assembly == typeof(UIWidget).Assembly;
			if (typeof(Component).IsAssignableFrom(type) && widget && !type.IsAbstract)
			{
				return Child(pOwner, pField.Name).AddComponent(type);
			}
			return null;
		}
	}
}
