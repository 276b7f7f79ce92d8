using System.Collections.Generic;
using System.Linq;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Battle;
using Server;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>A hero in a PVP battle: its energy, its skill and its talent.</summary>
	public class HeroBattleTests : BootedGame
	{
		static BattleData Battle
		{
			get { return DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData").Data; }
		}

		/// <summary>The hero standing on the hero base, or the boss set on it when there is none.</summary>
		static int HeroOnBase()
		{
			BuildingEntity heroBase = Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.HeroBase);
			HeroEntity onBase = heroBase == null ? null : Heroes.GetHeroMap().Values.FirstOrDefault(h => h.HeroSiteID == heroBase.IndexId);
			if (onBase != null)
			{
				return onBase.ServerIndexId;
			}
			int hero = ExchangeForBoss();
			CloseAll();
			SetOnHeroBase(hero);
			return hero;
		}

		/// <summary>Attacks a new player's starter base and deploys the hero on the base with its
		/// item (DeployUnitItem.Select) and a tap on the ground; gives the hero's battle entry.</summary>
		static HeroSharedBattleData Deploy(int pHero)
		{
			UserState defender;
			lock (Boot.Servers.State)
			{
				defender = Boot.Servers.State.GenerateUser();
			}
			bool opened = false;
			NotificationCenter.Instance.AddSingleListener<int, string, bool>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_OPENED", (pStart, pName, pChosen) => opened = true);
			NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_ATTACK_PLAYER_BASE", defender.UserId);
			Frames.UntilLive(() => opened);
			Object.FindObjectOfType<BattleMenu>().DeployItemRoot.GetComponentsInChildren<DeployUnitItem>().First(i => i.GetIsHero() && i.GetID() == pHero).Select();
			PvpJobTests.Tap();
			Frames.Until(() => Battle.HeroData.Values.Any(h => h.AttackUnit));
			Frames.UntilLive(() => OnServer(u => u.Battle.LaidHeroes.Contains(pHero)));
			return Battle.HeroData.Values.Single(h => h.AttackUnit);
		}

		/// <summary>The status bar over the attacking hero: the one bar that shows an energy
		/// (TargetFollowingStatus.SetData).</summary>
		static UnityEngine.Transform HeroBar()
		{
			return Object.FindObjectsOfType<TargetFollowingStatus>().Select(s => s.transform).Single(b => b.Find("EnergyBar").gameObject.activeSelf);
		}

		[Fact]
		public void AHerosHitsFillItsEnergyAndAFullBarFiresItsSkill()
		{
			int hero = HeroOnBase();
			HeroSharedBattleData data = Deploy(hero);
			try
			{
				// Each hit gains the hero's MP_gain (10 in Hero.xml), up to 100.
				Frames.Until(() => data.Energy > 0, 30000);
				Frames.Until(() => data.Energy == data.MaxEnergy, 30000);
				// The status bar over the hero shows the full energy.
				Assert.Equal(1f, HeroBar().Find("EnergyBar").GetComponent<UIProgressBar>().value);
				// The next hit fires the skill (Rally, HeroSkills.xml), which empties the bar.
				Frames.Until(() => data.Energy < data.MaxEnergy, 30000);

				Assert.Equal(0, data.Energy);
			}
			finally
			{
				PvpJobTests.Leave();
			}
		}

		[Fact]
		public void AHerosTalentFiresOnItsHitsForItsStatusBar()
		{
			int hero = HeroOnBase();
			// The reroll window's keep button (HeroReRollConfirmSection.cs:121) for Zeal (server talent 2,
			// Talent.xml; talent 1 in HeroTalents.xml).
			RollZeal(hero).OnButtonOKWithThisTalentGetClick();
			Frames.UntilLive(() => Heroes.GetHeroInfoByID(hero).TalentId == 2);
			CloseAll();
			int unit = 0, talent = 0;
			NotificationCenter.Instance.AddSingleListener<int, int>(BattleSystemNotification.HERO_FIRED_TALENT, (pUnit, pTalent) => (unit, talent) = (pUnit, pTalent));
			HeroSharedBattleData data = Deploy(hero);
			try
			{
				Frames.Until(() => talent != 0, 30000);

				// Zeal (HeroTalents.xml) fires on each of the hero's hits and adds 5 energy.
				Assert.Equal((1, 2), (talent, data.TalentId));
				Assert.Same(data, Battle.HeroData[unit]);
				UnityEngine.Transform icon = HeroBar().Find("TalentSprite");
				Assert.Equal("talent_zeal", icon.GetComponent<UISprite>().spriteName);
				Assert.True(icon.GetComponentInChildren<UnityEngine.ParticleSystem>().isPlaying);
			}
			finally
			{
				PvpJobTests.Leave();
			}
		}

		[Fact]
		public void AHeroPutInGainsItsExperienceShownOnTheResultsScreen()
		{
			int hero = HeroOnBase();
			int exp = Heroes.GetHeroInfoByID(hero).Exp;
			// The experience a hero of its type is worth (Exp in Hero.xml).
			int gain = GameData.Instance.HeroData.GetHeroData(Heroes.GetHeroInfoByID(hero).HeroID).Exp;
			Deploy(hero);
			BattleMenu menu = Object.FindObjectOfType<BattleMenu>();
			menu.OnEndBattleButtonPress();
			BattleResutlsFX results = null;
			Frames.UntilLive(() => (results = Object.FindObjectOfType<BattleResutlsFX>()) != null && results.LootDisplay.ExpLabel.text.StartsWith("Exp"));

			Assert.Equal("Exp: " + gain.ToString("N0"), results.LootDisplay.ExpLabel.text);
			Assert.Equal(exp + gain, Heroes.GetHeroInfoByID(hero).Exp);
			Assert.Equal((uint)(exp + gain), OnServer(u => u.Hero(hero).Exp));
			menu.OnExitButtonPress();
			UntilBaseShown();
		}

		[Fact]
		public void ADroppedConnectionFreezesTheBattleAndTheReconnectLeadsBackToTheBase()
		{
			HeroSharedBattleData data = Deploy(HeroOnBase());
			BattleMenu menu = Object.FindObjectOfType<BattleMenu>();
			GameConnectPop popup = DropConnection();
			// The units stop at the end of their animation's loop
			// (AbstractBattleMobileUnit.OnAnimationLooped).
			Frames.Run(30);
			(UnityEngine.Vector3, float, string) before = (data.Transform.position, data.Energy, menu.BattleTimeLabel.text);
			Frames.Run(60);

			Assert.Equal(before, (data.Transform.position, data.Energy, menu.BattleTimeLabel.text));

			// The reconnect notice's OK logs in again; the login answer (505) takes the battle down.
			popup.OnButtonOK();
			UntilBaseShown();
			Frames.UntilLive(BaseLoaded);

			Assert.True(menu == null);
			Assert.False(popup.gameObject.activeSelf);
		}
	}
}
