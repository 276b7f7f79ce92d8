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
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.FightClub;
using JALVEDOR.CCMafia.Tools.MissionEditor;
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
					GameObject camera = CameraRig(root);
					Add<WorldCameraController>(camera);
					Add<JALVEDOR.CCMafia.Helpers.PlayerBaseSharedCameraSetup>(camera); // TargetFollowingUIManager.cs:29 follows buildings on it
					GameObject ground = Child(root, "GroundCollider");
					Add<GroundCollider>(ground);
					DefendArea(root);
					Announce(root, "JALVEDOR.NC.Context.GameScene.LOGIC_SCENE_LOADED");
					Announce(ground, "JALVEDOR.NC.Context.GameScene.LOGIC_SCENE_GROUND_COLLIDER_LOADED");
				}
			},
			// GameSceneContext.cs:114: the environment announces itself; PlayerProtectionAnimationLoader.cs:17,33
			// shows the shield's effect over the base.
			{ "PlayerBaseStage", root =>
				{
					Add<PlayerProtectionAnimationLoader>(root).ProtectionAnimPrefab = Prefab<ParticleSystem>(root, "ProtectionAnim");
					Announce(root, "JALVEDOR.NC.Context.GameScene.ENVIRONMENT_LOADED");
				}
			},
			// GameSceneContext.cs:115; SubsectionManager.cs:8-13 starts the WindowManager;
			// MainMenu.cs:45-79 is the HUD the base's buttons live on.
			{ "MainHud", root =>
				{
					Add<SubsectionManager>(root);
					HudResourcesDisplay resources = Add<HudResourcesDisplay>(Child(root, "ResourcesMenu"));
					Add<MainMenu>(root).ResourcesMenu = resources; // HudResourcesCollectionAnim.cs:102-106 flies to its icons,
					resources.MoneyIcon.AddComponent<Animator>(); // which pop as the coins arrive (HudResourcesCollectionAnim.cs:340)
					resources.BoozeIcon.AddComponent<Animator>();
					Add<NewReportsScript>(Child(root, "NewReports")); // the reports button's new-report badge (NewReportsScript.cs:18-37)
					Add<AvailibleBuildingIcon>(Child(root, "ShopButtonBadge")); // the shop button's count of buildings still to build
					Add<AwailableReward>(Child(root, "GiftBoxButtonBadge")); // the gift box button's count of rows to claim (AwailableReward.cs:25-35)
					Overlays(root);
					// BuildingMenu.cs:32-36,89-91: the selected wall row's buttons, made from its button prefab.
					Add<BuildingMenu>(Child(root, "BuildingMenu")).MenuButtonPrefab = Prefab<BuildingMenuButton>(root, "BuildingMenuButton");
					Announce(root, "JALVEDOR.NC.Context.GameScene.LOGIC_MAINMENU_LOADED");
				}
			},
			// The battles: BattleGameContext.cs:70-77 and PVPBattleContext.cs:108-117 load it.
			{ "BattleLogicPage", root => BattleLogic(root) },
			// PVPBattleContext.cs:113,166, MissionBattleGameContext.cs:91,134: the battle's HUD.
			{ "BattleHud", root =>
				{
					BattleMenu menu = Add<BattleMenu>(root);
					menu.HUDRoot = root; // BattleMenu.cs:123,707: leaving the battle destroys the HUD
					menu.DeployScrollPanel.gameObject.AddComponent<UIPanel>(); // BattleMenu.cs:102
					menu.DeployUnitPrefab = Prefab<DeployUnitItem>(root, "DeployUnitItem"); // BattleMenu.cs:361,367
					menu.CasualtyItemPrefab = Prefab<CasualtyItem>(root, "CasualtyItem"); // BattleMenu.cs:373-385
					// TargetFollowingBattleUIManager.cs:64,139: a status bar over each unit, its talent's
					// effect made from UIFXPrefab (TargetFollowingStatus.cs:96).
					TargetFollowingStatus bar;
					Set(Add<TargetFollowingBattleUIManager>(Child(root, "TargetFollowingBattleUIManager")), "StatusBarPrefab", Prefab(root, "StatusBar", out bar));
					Set(bar, "UIFXPrefab", Prefab<ParticleSystem>(root, "TalentFX"));
					Announce(root, "JALVEDOR.NC.Context.BattleContext.LOGIC_BATTLEMENU_LOADED");
				}
			},
			// MissionBattleGameContext.cs:81-92,132-135: the mission's stage brings its environment
			// and the battle's logic.
			{ "MissionStage", root =>
				{
					BattleLogic(root);
					Announce(root, "JALVEDOR.NC.Context.BattleContext.ENVIRONMENT_LOADED");
				}
			},
			// BattleMenu.cs:223,270,285 loads it; BattleResultsFX.cs:26-31 announces itself, and
			// BattleResultsFX.cs:106 destroys the scene with it. The title's position tween waits
			// for Play, and its end plays the second part (BattleResultsFX.cs:9-12,84).
			{ "BattleResultsFX", root =>
				{
					BattleResutlsFX results = Add<BattleResutlsFX>(root);
					results.UIRoot = root;
					results.TitleAndBacking.TitlePositionTween.enabled = false;
					results.TitleAndBacking.TitlePositionTween.onFinished.Add(new EventDelegate(results.PlayPart2));
				}
			},
			// Another player's base: PlayerViewGameSceneContext.cs:166-173,207-211.
			{ LevelName.PlayerViewHud, root =>
				{
					Add<PlayerViewMenu>(root);
					Announce(root, "JALVEDOR.NC.Context.PlayerViewContext.MENU_LOADED");
				}
			},
			{ LevelName.PlayerViewBasePage, root => Announce(root, "JALVEDOR.NC.Context.PlayerViewContext.LOGIC_SCENE_LOADED") },
			// The arena: FightClubContext.cs:109-139; its camera's controller, FightClubContext.cs:168.
			{ FightClubContext.GAME_LOGIC_SCENE, root =>
				{
					GameObject camera = CameraRig(root);
					Add<FightClubCameraController>(camera);
					GameObject ground = Child(root, "GroundCollider");
					Add<GroundCollider>(ground);
					Announce(root, "JALVEDOR.NC.Context.FightClubContext.LOGIC_SCENE_LOADED");
					Announce(ground, "JALVEDOR.NC.Context.FightClubContext.LOGIC_SCENE_GROUND_COLLIDER_LOADED");
					Announce(camera.GetComponent<Camera>(), "JALVEDOR.NC.Context.FightClubContext.LOGIC_SCENE_CAMERA_LOADED");
				}
			},
			// FightClubContext.cs:109,139; FightClubBattleManager.cs:56; the markers
			// FightClubBattleController.cs:138-140 reads, each team's spawns under one lane object
			// (:374), a base's graphics (FightClubBuildingEntity.cs:54).
			{ FightClubContext.ENVIRONMENT_SCENE, root =>
				{
					foreach (FightClubConsts.Team team in Enum.GetValues(typeof(FightClubConsts.Team)))
					{
						float side = team == FightClubConsts.Team.Attacker ? -1 : 1;
						GameObject home = At(root, "Base" + team, side * 18, 0);
						Set(Add<BaseLocation>(home), "team", team);
						Add<BuildingEntityGraphics>(home);
						foreach (FightClubConsts.DeploymentPosition lane in Enum.GetValues(typeof(FightClubConsts.DeploymentPosition)))
						{
							GameObject spawns = At(root, "Spawns" + team + lane, side * 12, 8 - 8 * (int)lane);
							foreach (FightClubConsts.SubPosition depth in Enum.GetValues(typeof(FightClubConsts.SubPosition)))
							{
								SpawnLocation spawn = Add<SpawnLocation>(At(spawns, "Spawn" + depth, side * (12 + 2 * (int)depth), 8 - 8 * (int)lane));
								Set(spawn, "team", team);
								Set(spawn, "lane", lane);
								Set(spawn, "depth", depth);
							}
							if (team == FightClubConsts.Team.Attacker)
							{
								Set(Add<WaypointLocation>(At(root, "Waypoint" + lane, 0, 8 - 8 * (int)lane)), "lane", lane);
							}
						}
					}
					Announce(root, "JALVEDOR.NC.Context.FightClubContext.ENVIRONMENT_LOADED");
				}
			},
			// Each HUD picks its team's spawn spots (HeroSpawnLocationSelector.cs:40).
			{ FightClubContext.PRE_BATTLE_HUD_SCENE, root =>
				{
					FightClubBattleHud hud = Add<FightClubBattleHud>(root);
					hud.objectBattleHeroPrefab = Prefab<FightClubDeployItem>(root, "FightClubDeployItem"); // FightClubBattleHud.cs:373
					hud.BaseHpBars = new[] { Child(root, "AttackerHp").AddComponent<UIProgressBar>(), Child(root, "DefenderHp").AddComponent<UIProgressBar>() }; // FightClubBattleHud.cs:327: a bar per team
					Set(Add<HeroSpawnLocationSelector>(root), "teamForSpawningLocations", FightClubConsts.Team.Attacker);
					Announce(root, "JALVEDOR.NC.Context.FightClubContext.MENU_LOADED");
				}
			},
			{ FightClubContext.DEFENSE_HUD_SCENE, root =>
				{
					Add<FightClubDefenseHud>(root).objectBattleHeroPrefab = Prefab<FightClubDeployItem>(root, "FightClubDeployItem"); // FightClubDefenseHud.cs:97
					Set(Add<HeroSpawnLocationSelector>(root), "teamForSpawningLocations", FightClubConsts.Team.Defender);
					Announce(root, "JALVEDOR.NC.Context.FightClubContext.MENU_LOADED");
				}
			},
			// The windows: WindowSceneLoader.cs:58-62 loads the scene named by the window class and takes
			// its controller; each holds the class whose WINDOW_SCENE_NAME names it, and the parts of
			// a game type its code uses.
			{ "Achievement", root => Add<AchievementSection>(root) }, // AchievementSection.cs:12
			{ "BattleReport", root => // ReportsSection.cs:20
				{
					ReportsSection reports = Add<ReportsSection>(root);
					BattleReportItem item;
					reports.gameObjectReportItemPrefab = Prefab(root, "ReportItem", out item); // ReportsSection.cs:82
					item.gameObjectWinnerStar = new GameObject[3]; // BattleReportItem.cs:100-119: a row's three stars
					for (int i = 0; i < 3; i++)
					{
						item.gameObjectWinnerStar[i] = Child(item.gameObject, "Star" + i);
					}
				}
			},
			{ "BossRecruit", root => // HeroHireSection.cs:22
				{
					HeroHireSection hire = Add<HeroHireSection>(root);
					// HeroHireSection.cs:310,497-499: the three places a hired hero is shown, each with
					// the two effect materials HeroHireItem.cs:52-53 copies.
					HeroHireItem[] places = new HeroHireItem[3];
					for (int i = 0; i < 3; i++)
					{
						places[i] = Add<HeroHireItem>(Child(root, "HireHeroItem" + i));
						Set(places[i], "UIFXMaterial", new[] { BlankAsset<Material>(), BlankAsset<Material>() });
					}
					hire.leftHireHeroItem = places[0];
					hire.centerHireHeroItem = places[1];
					hire.rightHireHeroItem = places[2];
					hire.ObjectHeroHireItemPrefabObject = Prefab<HeroExchangeItem>(root, "HeroExchangeItem"); // HeroHireSection.cs:492
				}
			},
			{ "BuildingInfo", root => // BuildingInfoSection.cs:15
				{
					BuildingInfoSection info = Add<BuildingInfoSection>(root);
					info.BuildingLevelUpDisplay = Add<BuildingLevelUpUI>(Child(root, "BuildingLevelUpDisplay")); // BuildingInfoSection.cs:66
					info.AvailableBuildingItemPrefab = Prefab<AvailableBuildingItem>(root, "AvailableBuildingItem"); // BuildingInfoSection.cs:599
					info.CompletedUnitItemPrefab = Prefab<CompletedUnitItem>(root, "CompletedUnitItem"); // BuildingInfoSection.cs:645
				}
			},
			{ "Chat", root => // ChatSection.cs:19
				{
					ChatSection chat = Add<ChatSection>(root);
					// ChatSection.cs:57-59: the three tabs; AbstractChatLogTab.cs:57 their lines;
					// WorldChatTab.cs:79 the sender's box; FriendsTab.cs:33,44 the confirmation and rows.
					WorldChatTab world;
					chat.worldChatPrefab = Prefab(root, "WorldChatTab", out world);
					world.chatItemPrefab = Prefab<ChatItem>(root, "WorldChatItem");
					ChatUserInfo box;
					world.chatInfoBoxPrefab = Prefab(root, "ChatUserInfo", out box);
					box.priavteMessageButton.AddComponent<UISprite>(); // ChatUserInfo.cs:50,60 grey it out (UIUtil.cs:33)
					// ChatPolling.cs:16 posts the poll ChatManager.cs:89 answers with the world's lines, while the tab shows.
					world.gameObject.AddComponent<ChatPolling>();
					PrivateChatTab whisper;
					chat.privateChatPrefab = Prefab(root, "PrivateChatTab", out whisper);
					whisper.chatItemPrefab = Prefab<ChatItem>(root, "PrivateChatItem");
					FriendsTab friends;
					chat.friendsListPrefab = Prefab(root, "FriendsTab", out friends);
					friends.removeConfirmPrefab = Prefab<RemoveFriendConfirm>(root, "RemoveFriendConfirm");
					friends.friendItem = Prefab<FriendItem>(root, "FriendItem");
				}
			},
			{ "CostPromptPopup", root => // CostPromptPopup.cs:23
				{
					Add<CostPromptPopup>(root).PopupFrame = Add<PromptBackWindow>(Child(root, "PopupFrame")); // CostPromptPopup.cs:117
				}
			},
			{ "EventCarnival", root => // EventCarnivalSection.cs:26
				{
					EventCarnivalSection carnival = Add<EventCarnivalSection>(root);
					carnival.gameObjectEventCarnivalItemPrefab = Prefab<EventCarnivalItem>(root, "EventCarnivalItem"); // EventCarnivalSection.cs:194
				}
			},
			{ "FightClub", root => // FightClubSection.cs:18
				{
					FightClubItem item;
					FightClubSection section = Add<FightClubSection>(root);
					section.pObjectPrefab = Prefab(root, "FightClubItem", out item); // FightClubSection.cs:220
					item.objectShowSelected.SetActive(false); // FightClubItem.cs:34: a tile starts unselected
					// FightClubSection.cs:103-142: a line for each report the server sends (3,
					// MAX_RACINGREPORTNUM).
					section.ReportItemList = new FightClubReport[3];
					for (int i = 0; i < section.ReportItemList.Length; i++)
					{
						section.ReportItemList[i] = Add<FightClubReport>(Child(root, "Report" + i));
					}
				}
			},
			{ "FightClubBattleResult", root => // FightClubBattleResult.cs:17
				{
					Add<JALVEDOR.CCMafia.UI.FightClubBattleResult>(root).objectHeroPrefab = Prefab<FightClubItem>(root, "FightClubItem"); // FightClubBattleResult.cs:170
				}
			},
			{ "GameConnect", root => Add<GameConnect>(root) }, // GameConnect.cs:11
			{ "GiftBox", root => // GiftBoxSection.cs:18
				{
					Add<GiftBoxSection>(root).gameObjectGiftBoxItemPrefab = Prefab<GiftBoxItem>(root, "GiftBoxItem"); // GiftBoxSection.cs:190
				}
			},
			{ "HeroBag", root => // HeroBagSection.cs:21
				{
					Add<HeroBagSection>(root).HeroItemPrefab = Prefab<HeroConsumeItem>(root, "HeroConsumeItem"); // HeroBagSection.cs:65
				}
			},
			{ "HeroBaseDefence", root => // HeroBaseDefenceSection.cs:19
				{
					Add<HeroBaseDefenceSection>(root).HeroItemPrefab = Prefab<HeroConsumeItem>(root, "HeroConsumeItem"); // HeroBaseDefenceSection.cs:34
				}
			},
			{ "HeroConsume", root => // HeroConsumeSection.cs:23
				{
					HeroConsumeSection consume = Add<HeroConsumeSection>(root);
					consume.HeroItemMain = Add<HeroConsumeItem>(Child(root, "HeroItemMain")); // HeroConsumeSection.cs:132
					consume.gameObjectHeroItemPrefab = Prefab<HeroConsumeItem>(root, "HeroConsumeItem"); // HeroConsumeSection.cs:163
					// HeroConsumeSection.cs:28,272-278: the five chosen slots a pick fills.
					consume.HeroBeConsumedList = new HeroConsumeItem[5];
					for (int i = 0; i < consume.HeroBeConsumedList.Length; i++)
					{
						consume.HeroBeConsumedList[i] = Add<HeroConsumeItem>(Child(root, "HeroBeConsumed" + i));
					}
				}
			},
			{ "HeroInfo", root => // HeroInfoSection.cs:20
				{
					HeroInfoSection info = Add<HeroInfoSection>(root);
					Set(info, "StarPulseUIFX", Add<SpriteUIFXPlayer>(Child(root, "StarPulseUIFX"))); // HeroInfoSection.cs:195,199
				}
			},
			{ "HeroReRollConfirm", root => // HeroReRollConfirmSection.cs:24
				{
					Add<HeroReRollConfirmSection>(root).BackWindow = Add<PromptBackWindow>(Child(root, "BackWindow")); // HeroReRollConfirmSection.cs:60
				}
			},
			{ "HeroUpgrade", root => Add<HeroUpgradeSection>(root) }, // HeroUpgradeSection.cs:20
			{ "HireUnit", root => // HireUnitSection.cs:19
				{
					HireUnitSection hire = Add<HireUnitSection>(root);
					hire.HireUnitItemPrefab = Prefab<HireUnitItem>(root, "HireUnitItem"); // HireUnitSection.cs:43
					hire.CreatingUnitItemPrefab = Prefab<CreatingUnitItem>(root, "CreatingUnitItem"); // HireUnitSection.cs:75
				}
			},
			{ "InfoPopup", root => // InfoPopup.cs:14
				{
					Add<InfoPopup>(root).PopupFrame = Add<PromptBackWindow>(Child(root, "PopupFrame")); // InfoPopup.cs:24
				}
			},
			{ "Loading", root => Add<LoadingSection>(root) }, // LoadingSection.cs:17
			{ "Magic", root => // MagicSection.cs:18
				{
					MagicSection magic = Add<MagicSection>(root);
					magic.MagicInfoUI = Add<MagicInfo>(Child(root, "MagicInfoUI")); // MagicSection.cs:41
					magic.BackButton = Add<SubsectionBackButton>(Child(root, "BackButton")); // MagicSection.cs:43
					magic.MagicItemPrefab = Prefab<MagicItem>(root, "MagicItem"); // MagicSection.cs:158
					// MagicSection.cs:88-93: the owned-magic slots, as many as a player has (MagicSharedData.cs:12), each
					// opening (OwnedMagic.cs:25) at the first relic hall level whose MaxBuyMagicKind (Building.xml)
					// reaches it, or one past the last level.
					MagicStoreBuildingLevelData[] levels = GameData.Instance.BuildingData.GetRelicHallhData().Levels;
					magic.OwnedMagicArray = new OwnedMagic[JALVEDOR.CCMafia.SharedData.MagicSharedData.MAX_OWNED_SLOTS];
					for (int i = 0; i < magic.OwnedMagicArray.Length; i++)
					{
						magic.OwnedMagicArray[i] = Add<OwnedMagic>(Child(root, "OwnedMagic" + i));
						int opening = Array.FindIndex(levels, l => l.MaxBuyMagicKind > i);
						magic.OwnedMagicArray[i].UnlockLevel = (opening < 0 ? levels.Length : opening) + 1;
					}
				}
			},
			{ "Mission", root => // MissionSection.cs:20
				{
					MissionSection mission = Add<MissionSection>(root);
					mission.BackButton = Add<SubsectionBackButton>(Child(root, "BackButton")); // MissionSection.cs:85
					mission.mSectionWindow = Add<SubsectionWindow>(Child(root, "mSectionWindow")); // MissionSection.cs:186
					// MissionSection.cs:136: an area for each dungeon.
					int dungeons = GameData.Instance.DungenData.GetDungeonIds().Count;
					mission.MissionSelectArray = new MissionSelectItem[dungeons];
					for (int i = 0; i < dungeons; i++)
					{
						mission.MissionSelectArray[i] = Add<MissionSelectItem>(Child(root, "MissionSelectItem" + i));
					}
					mission.RewardDisplay = Add<MissionRewardDisplay>(Child(root, "RewardDisplay")); // MissionSection.cs:222
				}
			},
			{ "PromptPopup", root => // PromptPopup.cs:17
				{
					Add<PromptPopup>(root).PopupFrame = Add<PromptBackWindow>(Child(root, "PopupFrame")); // PromptPopup.cs:34
				}
			},
			{ "Ranking", root => // RankingSection.cs:22
				{
					RankingSection ranking = Add<RankingSection>(root);
					// RankingSection.cs:139-141: the tabs.
					foreach (string toggle in new[] { "individualTabToggle", "fightClubTabToggle", "guildRepTabToggle" })
					{
						Set(ranking, toggle, Add<UIToggleEx>(Child(root, toggle)));
					}
					ranking.gameObjectRankingItemPrefab = Prefab<RankingItem>(root, "RankingItem"); // RankingSection.cs:209,253
					// RankingSection.cs:444-446: each tab's grid in its own panel, shown for the tab.
					ranking.pUIGridRanking = Add<UIGrid>(Child(Child(root, "RankingPanel"), "pUIGridRanking"));
					ranking.pUIGridArena = Add<UIGrid>(Child(Child(root, "ArenaPanel"), "pUIGridArena"));
					ranking.pUIGridGuild = Add<UIGrid>(Child(Child(root, "GuildPanel"), "pUIGridGuild"));
				}
			},
			{ "Role", root => Add<RoleSection>(root) }, // RoleSection.cs:13
			{ "SelectLanguage", root => Add<SelectLanguageSection>(root) }, // SelectLanguageSection.cs:7
			{ "Setting", root => // SettingSection.cs:16
				{
					Add<SettingSection>(root).gameobjectLoginItemPrefab = Prefab<SettingLoginItem>(root, "SettingLoginItem"); // SettingSection.cs:126,144,161
				}
			},
			{ "Store", root => // ShopSection.cs:30
				{
					ShopSection shop = Add<ShopSection>(root);
					shop.BackButton = Add<SubsectionBackButton>(Child(root, "BackButton")); // ShopSection.cs:43
					shop.mSectionWindow = Add<SubsectionWindow>(Child(root, "mSectionWindow")); // ShopSection.cs:117
					shop.ItemRoot.gameObject.AddComponent<BoxCollider>(); // ShopSection.cs:224
					// ShopSection.cs:281-284: the four coming-soon places, kept among the rows (246-273).
					shop.ComingSoonItems = new GameObject[4];
					for (int i = 0; i < 4; i++)
					{
						shop.ComingSoonItems[i] = Child(shop.ItemRoot.gameObject, "ComingSoon" + i);
					}
					shop.ShopItemPrefab = Prefab<ShopItem>(root, "ShopItem"); // ShopSection.cs:231
					shop.ShopPurchaseItemPrefab = Prefab<ShopPurchaseItem>(root, "ShopPurchaseItem"); // ShopSection.cs:237
					ShopPromotionItem pack;
					shop.ShopPromotionItemPrefab = Prefab(root, "ShopPromotionItem", out pack); // ShopSection.cs:173
					// ShopPromotionItem.cs:107-120 only turns the pack's new price, discount and hot-sale badges on.
					pack.ObjectNewPrice.SetActive(false);
					pack.ObjectDiscount.SetActive(false);
					pack.ObjectHotsale.SetActive(false);
					// ShopSection.cs:45-48: the category menu's buttons, one a category.
					shop.ChoiceButtons = new ShopChoiceButton[6];
					for (int i = 0; i < 6; i++)
					{
						shop.ChoiceButtons[i] = Add<ShopChoiceButton>(Child(shop.ChoiceMenuGameObject, "ChoiceButton" + i));
						shop.ChoiceButtons[i].ButtonType = (ShopSection.ShopCatagoryType)(i + 1);
					}
				}
			},
			{ "TowerGarrison", root => // GarrisonSection.cs:19
				{
					GarrisonSection garrison = Add<GarrisonSection>(root);
					// GarrisonSection.cs:98: the three places of the heroes bound to the tower.
					garrison.pHeroBindingItem = new HeroConsumeItem[3];
					for (int i = 0; i < 3; i++)
					{
						garrison.pHeroBindingItem[i] = Add<HeroConsumeItem>(Child(root, "pHeroBindingItem" + i));
					}
					garrison.gameObjectHeroItemPrefab = Prefab<HeroConsumeItem>(root, "HeroConsumeItem"); // GarrisonSection.cs:310
				}
			},
			{ "TowerSwap", root => // TowerTypeSwapSection.cs:181
				{
					// TowerTypeSwapSection.cs:229-233: the cards the window fills, one for each type a
					// tower can take (TowerTypeSwapItem's ItemTowerType).
					List<TowerTypeSwapItem> cards = new List<TowerTypeSwapItem>();
					foreach (TowerTypeSwapSection.TowerType type in Enum.GetValues(typeof(TowerTypeSwapSection.TowerType)))
					{
						TowerTypeSwapItem card = Add<TowerTypeSwapItem>(Child(root, "Tower" + type));
						Set(card, "ItemTowerType", type);
						cards.Add(card);
					}
					Set(Add<TowerTypeSwapSection>(root), "Towers", cards.ToArray());
				}
			},
			{ "TutorialInfo", root => Add<TutorialInfoWindow>(root) }, // TutorialInfoWindow.cs:16
			{ "UnitInfo", root => Add<UnitInfoSection>(root) }, // UnitInfoSection.cs:16
			{ "UnitUpgrade", root => // UnitUpgradeSection.cs:16
				{
					Add<UnitUpgradeSection>(root).upgradePrefab = Prefab<UpgradeUnitItem>(root, "UpgradeUnitItem"); // UnitUpgradeSection.cs:33
				}
			},
			{ "WebView", root => Add<WebViewSection>(root) }, // WebViewSection.cs:14
			// The test scenes, each named after the behaviour it holds.
			{ "BlobShadowPerformanceTest", root => Add<BlobShadowPerformanceTest>(root) }, // BlobShadowPerformanceTest.cs:4
			{ "AssetManagerTest", root => Add<AssetManagerTest>(root) }, // AssetManagerTest.cs:4
			// PerformanceTestScene.cs:37-49: the inspector's prefab, spawned four times, with the
			// scene's buttons on.
			{ "PerformanceTestScene", root =>
				{
					JALVEDOR.PerformanceTestScene performance = Add<JALVEDOR.PerformanceTestScene>(root);
					Set(performance, "_numberToSpawn", 4);
					Set(performance, "_enableGUI", true);
				}
			},
			// SkillTestScene.cs:41-45: the inspector's skill caster (SkillTestScene.cs:272), spawned
			// four times, with the scene's buttons on.
			{ "SkillTestScene", root =>
				{
					SkillTestScene skill = Add<SkillTestScene>(root);
					Set(skill, "_spawnInPrefab", Prefab<MobileUnitSkillEffectPlayer>(root, "SkillCaster"));
					Set(skill, "_numberToSpawn", 4);
					Set(skill, "_enableGUI", true);
				}
			},
			{ "ContextTest", root => Add<ContextTest>(root) }, // ContextTest.cs:7
			// The mission editor with its menu (MissionEditor.cs:17, MissionEditorMenu.cs:45) and the
			// dungeon table it edits (MissionEditor.cs:15,37).
			{ "MissionEditor", root =>
				{
					MissionEditor editor = Add<MissionEditor>(root);
					editor.menu = Add<MissionEditorMenu>(Child(root, "menu"));
					Add<GroundCollider>(Child(root, "GroundCollider")); // MissionEditorContext.cs:74
					GameObject camera = Child(root, "Camera");
					camera.AddComponent<Camera>();
					camera.tag = "MainCamera"; // GroundCollider.cs:31 places a new building through Camera.main
					byte[] table = File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "GameData", "Xmls", "Dungen.xml"));
					editor.DungenXml = (TextAsset)Activator.CreateInstance(typeof(TextAsset), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { table }, null);
					editor.DungenXml.name = "Dungen"; // named after its file, which the save writes (MissionEditorDataParser.cs:198)
				}
			},
		};

		static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>
		{
			// MusicManager.cs:30-31 takes the music set from this prefab; MusicManager.cs:76 plays
			// the clip of each track.
			{ "Prefabs/Audio/MusicSet", prefab =>
				{
					List<MusicDataSet.MusicData> tracks = new List<MusicDataSet.MusicData>();
					foreach (Music track in Enum.GetValues(typeof(Music)))
					{
						AudioClip clip = BlankAsset<AudioClip>();
						clip.name = track.ToString();
						tracks.Add(new MusicDataSet.MusicData { musicId = track, musicClip = clip });
					}
					Add<MusicDataSet>(prefab).musicArray = tracks.ToArray();
				}
			},
			// OverScreenText.cs:35-43: the floating text's label and the fade that hides it.
			{ "Prefabs/UIPrefabs/Popups/OverText", prefab => { GameObject label = Child(prefab, "Label"); label.AddComponent<UILabel>(); label.AddComponent<TweenAlpha>().to = 0f; } },
			// MissionSection.cs:214-215 loads the first area's battle set: a button for each of the
			// area's battles (Dungen.xml), with the collider it switches (MissionSelectBattleItem.cs:71).
			{ "Prefabs/UIPrefabs/SubSections/Mission/mission_battle_set_0", prefab =>
				{
					foreach (EctypeItemData battle in GameData.Instance.DungenData.GetDungeon(0).GetDungeonBattles())
					{
						if (battle.ID > 0)
						{
							GameObject item = Child(prefab, "MissionSelectBattleItem" + battle.ID);
							item.AddComponent<BoxCollider>();
							Add<MissionSelectBattleItem>(item).MissionBattleID = battle.ID;
						}
					}
				}
			},
			// BuildingAssetManager.cs:104-106 loads each building as "<AssetName>_base_prefab".
			{ "Assets/Buildings/townhall_base_prefab.prefab", Building },
			{ "Assets/Buildings/heroaltar_base_prefab.prefab", Building },
			{ "Assets/Buildings/barrack_base_prefab.prefab", Building },
			{ "Assets/Buildings/goldmine_base_prefab.prefab", Mine },
			{ "Assets/Buildings/manamine_base_prefab.prefab", Mine },
			{ "Assets/Buildings/goldvault_base_prefab.prefab", Building },
			{ "Assets/Buildings/manavault_base_prefab.prefab", Building },
			{ "Assets/Buildings/archertower_base_prefab.prefab", Building },
			{ "Assets/Buildings/watchtower_base_prefab.prefab", Building },
			{ "Assets/Buildings/magictower_base_prefab.prefab", Building },
			{ "Assets/Buildings/cannontower_base_prefab.prefab", Building },
			{ "Assets/Buildings/relichall_base_prefab.prefab", Building },
			{ "Assets/Buildings/arena_base_prefab.prefab", Building },
			{ "Assets/Buildings/wall_base_prefab.prefab", Wall },
			{ "Assets/Buildings/herobase_base_prefab.prefab", Building },
			{ "Assets/Buildings/trainingcenter_base_prefab.prefab", Building },
			// A soldier: MobileUnitAssetManager.cs:36-42 sets up its MeshRenderer and MeshAnimator
			// (with the MeshFilter it requires, MeshAnimator.cs:61); BattleMobileUnitSpawner.cs:128
			// and MobileUnit.cs:28 take its PathFollower.
			{ "Assets/Units/thug_base_prefab.prefab", prefab => { Add<MeshAnimator>(prefab); Add<PathFollower>(prefab); } },
			// The gunman (Soldier.xml soldier 2) the same way; a battle pre-caches the army's soldiers
			// before its loading is done (PlayerAttackingArmyManager.cs:72).
			{ "Assets/Units/gunman_base_prefab.prefab", prefab => { Add<MeshAnimator>(prefab); Add<PathFollower>(prefab); } },
			// A hero the same way (HeroAssetManager.cs:47-51, HeroBaseUnitSpawner.cs:36-48), with the player
			// of its skills' effects (BattleHeroMobileUnit.cs:77, SkillTestScene.cs:341).
			{ "Assets/Units/boss_base_prefab.prefab", prefab => { Add<MeshAnimator>(prefab); Add<PathFollower>(prefab); Add<MobileUnitSkillEffectPlayer>(prefab); } },
			{ "Assets/Units/sniper_base_prefab.prefab", prefab => { Add<MeshAnimator>(prefab); Add<PathFollower>(prefab); Add<MobileUnitSkillEffectPlayer>(prefab); } },
			// A projectile (ProjectileAssetManager.cs:36) flies by its flyer (GenericProjectileEntity.cs:18,36),
			// one that follows its target (DamageMediator.cs:393,414).
			{ "Prefabs/Projectiles/arrow", prefab => Add<GuidedProjectileFlyer>(prefab) },
			{ "Prefabs/Projectiles/bullet", prefab => Add<GuidedProjectileFlyer>(prefab) },
		};

		static readonly Dictionary<string, Func<byte[]>> textAssets = new Dictionary<string, Func<byte[]>>
		{
			// MobileUnitAssetManager.cs:65-67 reads the soldier's mesh animations from this asset.
			{ "Assets/Units/thug_animation.bytes", UnitAnimations },
			{ "Assets/Units/gunman_animation.bytes", UnitAnimations },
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

		/// <summary>A wall also has the joins it shows towards its neighbours (WallManager.cs:55-58).</summary>
		static void Wall(GameObject pPrefab)
		{
			Building(pPrefab);
			Add<WallEntityHelper>(pPrefab);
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
		static void Announce<T>(T pObject, string pKey)
		{
			pending.Add(() => NotificationCenter.Instance.Notify<T>(pKey, pObject));
		}

		/// <summary>The battle's logic: its root, the ground collider's object and the battle camera
		/// announce themselves (PVPBattleContext.cs:109-111,133-141).</summary>
		static void BattleLogic(GameObject pRoot)
		{
			GameObject ground = Child(pRoot, "GroundCollider");
			Add<GroundCollider>(ground);
			Camera camera = Child(pRoot, "BattleCamera").AddComponent<Camera>();
			DefendArea(pRoot);
			Announce(pRoot, "JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_LOADED");
			Announce(ground, "JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_GROUND_COLLIDER_LOADED");
			Announce(camera, "JALVEDOR.NC.Context.BattleContext.LOGIC_SCENE_CAMERA_LOADED");
		}

		/// <summary>The ground's overlay of the defend area (GridGraphic.cs:10,24-30, posted by
		/// BuildingManager.cs:161), drawn by its renderer's material.</summary>
		static void DefendArea(GameObject pRoot)
		{
			GameObject grid = Child(pRoot, "GridGraphic");
			grid.AddComponent<MeshRenderer>();
			Add<GridGraphic>(grid);
		}

		/// <summary>The overlays over the base's buildings, made from the prefabs
		/// TargetFollowingUIManager.cs:16-20 names (TargetFollowingMenu.cs:82 its buttons').</summary>
		static void Overlays(GameObject pRoot)
		{
			TargetFollowingUIManager overlays = Add<TargetFollowingUIManager>(Child(pRoot, "TargetFollowingUIManager"));
			TargetFollowingMenu menu;
			Set(overlays, "BuildingMenuPrefab", Prefab(pRoot, "BuildingMenu", out menu));
			menu.MenuButtonPrefab = Prefab<TargetFollowingMenuButton>(pRoot, "MenuButton");
			Set(overlays, "BuildButtonsPrefab", Prefab<TargetFollowingBuildButtons>(pRoot, "BuildButtons"));
			Set(overlays, "TimerBarPrefab", Prefab<TargetFollowingTimer>(pRoot, "TimerBar"));
			Set(overlays, "MeterPrefab", Prefab<TargetFollowingMeter>(pRoot, "Meter"));
			// HudResourcesCollectionAnim.cs:97-110: the coins and the booze that fly from a mine.
			HudResourcesCollectionAnim anim;
			Set(overlays, "ResourcesCollectionAnimPrefab", Prefab(pRoot, "ResourcesCollectionAnim", out anim));
			foreach (BuildingDataBag.BuildingType type in new[] { BuildingDataBag.BuildingType.GoldMine, BuildingDataBag.BuildingType.ManaMine })
			{
				CollectionAnimUnit unit = new CollectionAnimUnit { BuildingType = type, AnimPrefab = Child(anim.gameObject, type + "Item") };
				Add<HudResourcesCollectionAnimItem>(unit.AnimPrefab);
				unit.AnimPrefab.SetActive(false); // a template: only the pool's copies fly (HudResourcesCollectionAnim.cs:94-97)
				Fill(unit, anim.gameObject);
				anim.animUnits.Add(unit);
			}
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

		/// <summary>A child standing at world point (x, 0, z).</summary>
		static GameObject At(GameObject pParent, string pName, float pX, float pZ)
		{
			GameObject child = Child(pParent, pName);
			child.transform.position = new Vector3(pX, 0, pZ);
			return child;
		}

		static GameObject Child(GameObject pParent, string pName)
		{
			GameObject child = new GameObject(pName);
			child.transform.parent = pParent.transform;
			return child;
		}

		/// <summary>A prefab the scene refers to: an object kept under an inactive holder, so it never
		/// wakes, while the copies the game makes of it do.</summary>
		static GameObject Prefab<T>(GameObject pRoot, string pName, out T pComponent) where T : Component
		{
			GameObject holder = Child(pRoot, pName + "Prefab");
			holder.SetActive(false);
			GameObject prefab = Child(holder, pName);
			pComponent = Add<T>(prefab);
			return prefab;
		}

		static GameObject Prefab<T>(GameObject pRoot, string pName) where T : Component
		{
			T component;
			return Prefab(pRoot, pName, out component);
		}

		/// <summary>An asset the scene refers to whose art is not in the repository.</summary>
		static T BlankAsset<T>() where T : UnityEngine.Object
		{
			return (T)Activator.CreateInstance(typeof(T), true);
		}

		/// <summary>Sets a serialized field that is not public.</summary>
		static void Set(object pOwner, string pField, object pValue)
		{
			pOwner.GetType().GetField(pField, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pOwner, pValue);
		}

		/// <summary>Adds the behaviour to an object that is not active yet, and gives each unset
		/// serialized field a blank: an empty object, a blank engine or NGUI component on a
		/// child, an empty array, list or string. Awake runs when the scene activates.</summary>
		static T Add<T>(GameObject pObject) where T : Component
		{
			T component = pObject.AddComponent<T>();
			Fill(component, pObject);
			return component;
		}

		static void Fill(object pTarget, GameObject pOwner)
		{
			for (Type type = pTarget.GetType(); type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsDefined(typeof(NonSerializedAttribute), false)
						&& field.GetValue(pTarget) == null)
					{
						object blank = Blank(field, pOwner);
						if (blank != null)
						{
							field.SetValue(pTarget, blank);
						}
					}
				}
			}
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
			// A serializable plain class is kept inline in the scene, so it is never missing.
			if (type.IsSerializable && type.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
				&& type.GetConstructor(Type.EmptyTypes) != null)
			{
				object inline = Activator.CreateInstance(type);
				Fill(inline, pOwner);
				return inline;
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
