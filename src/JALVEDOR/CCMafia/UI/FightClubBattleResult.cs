/*
 * Popup that shows the outcome of a fight club battle. OpenWindow packs the win flag and battle
 * type into the parameter dictionary, and SetupDialog reads them back. SetupDialog then loads the
 * HUD and fight club data containers, fills the labels and both hero grids, and queues the win or
 * loss music before handing over to the base setup. The exit button pops the dialog and reopens
 * the fight club section. OnDestroy queues the base music.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.UI;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Audio;
namespace JALVEDOR.CCMafia.UI
{
	public class FightClubBattleResult : PopupWindowSceneController
	{
		private const string WINDOW_SCENE_NAME = "FightClubBattleResult";
		
		private const string BATTLE_HONOR_POINT = "BATTLE_HONOR_POINT";
		private const string BATTLE_HONOR_WINFLAG = "BATTLE_HONOR_WINFLAG";
		private const string BATTLE_HONOR_TYPE = "BATTLE_HONOR_TYPE";
		
		/// <summary>
		/// Either field stays -1 when its key is absent; UpdateUI and PlayBattleEndSound treat a
		/// WinFlag of -1 as a loss.
		/// </summary>
		int WinFlag = -1;
		int BattleType = -1;
		DataContainer <FightClubBattleHudData>fightClubBattleHudDataContainer;
		DataContainer <FightClubData>fightClubDataContainer;
		Music BattleWinMusic;
		
		string WinFlagIcon = "victory";
		string LoseFlagIcon = "failure";
		//label
		public UILabel labelRank;
		public UILabel labelUp;
		public UILabel labelChanged;
		public UIGrid gridLeftPanel;
		public UIGrid gridRightPanel;
		
		public GameObject objectHeroPrefab;
		public GameObject objectWinInfor;
		
		public UISprite spriteWinFlag;
		
		//init data
		private void InitData()
		{
			// These are reset before the parameters are read, so a missing key yields -1 rather
			// than a value from an earlier setup.
			WinFlag = -1 ;
			BattleType = -1 ;
			
			fightClubBattleHudDataContainer = DataCenter.Instance.GetData<FightClubBattleHudData>("JALVEDOR.SharedData.FightClubBattleHudData");
			fightClubDataContainer = DataCenter.Instance.GetData<FightClubData>("JALVEDOR.SharedData.FightClubData");
		}
		
		public override void SetupDialog(Dictionary<string, object> pParameters, System.Action pOnSetupDone)
		{
			InitData();
			if (pParameters.ContainsKey(BATTLE_HONOR_WINFLAG))
			{
				// The value is unboxed as int, so anything else stored under this key throws
				// InvalidCastException.
				WinFlag = (int)pParameters[BATTLE_HONOR_WINFLAG];
			}
			if (pParameters.ContainsKey(BATTLE_HONOR_TYPE))
			{
				BattleType = (int)pParameters[BATTLE_HONOR_TYPE];
			}
			//update ui
			UpdateUI();
			PlayBattleEndSound();
			// The base call runs last, after the labels, grids and music are set.
			base.SetupDialog(pParameters, pOnSetupDone);
		}
		
		/// <summary>
		/// Opens with no parameters, so both flags stay -1 and the result shows as a loss.
		/// </summary>
		public static void OpenWindow()
		{
			Dictionary<string, object> Params = new Dictionary<string, object>();
			
			JALVEDOR.UI.WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), Params);
		}
		
		public static void OpenWindow(int pWinFlag ,int pType)
		{
			Dictionary<string, object> Params = new Dictionary<string, object>();
			Params[BATTLE_HONOR_WINFLAG] = pWinFlag;
			Params[BATTLE_HONOR_TYPE] = pType;
			JALVEDOR.UI.WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), Params);
		}
		
		void Start () {
		
		}
		
		void PlayBattleEndSound()
		{
			// Any positive WinFlag counts as a win; zero and negative values play the loss track.
			if(WinFlag > 0)
			{
				BattleWinMusic = Music.BattleWin;
			}
			else
			{
				BattleWinMusic = Music.BattleLoss;
			}
			
			MusicManager.Instance.Enqueue(BattleWinMusic ,1.0F,0.0F,true);
		}
		void OnDestroy()
		{
			// Queues the base music whenever the popup is destroyed, whatever closed it.
			MusicManager.Instance.Enqueue(Music.PlayerBase,1.0F,1.0F,true);
		}
		
		private void UpdateUI() 
		{
			labelRank.text = fightClubDataContainer.Data.RankingId.ToString();
			//win
			if(WinFlag > 0)
			{
				labelUp.text = WinFlag.ToString();
				labelChanged.text = fightClubBattleHudDataContainer.Data.WinHonor.ToString();
				spriteWinFlag.spriteName = WinFlagIcon;
			}
			else
			{
				labelChanged.text = fightClubBattleHudDataContainer.Data.LoseHonor.ToString();
				NGUITools.SetActive(objectWinInfor,false);
				spriteWinFlag.spriteName = LoseFlagIcon;
			}
			if(BattleType == 1)
			{
			}
			
			
			UpdateHeroList();
		}
		
		private void UpdateHeroList()
		{
			// Attackers fill the left grid and defenders the right, and each grid is repositioned
			// after its items are added. Items are only ever added here, so each call appends to
			// what the grids already hold.
			List<FightClubBattleHeroEntity> HeroEntityList1 = fightClubBattleHudDataContainer.Data.GetAttackerHeroList();
			for(int i = 0 ; i < HeroEntityList1.Count ; i++)
			{
				InstantiateObject(HeroEntityList1[i], i ,gridLeftPanel.transform);
			}
			gridLeftPanel.Reposition();
			
			List<FightClubBattleHeroEntity> HeroEntityList2 = fightClubBattleHudDataContainer.Data.GetDefenseHeroList();
			for(int i = 0 ; i < HeroEntityList2.Count ; i++)
			{
				InstantiateObject(HeroEntityList2[i], i ,gridRightPanel.transform);
			}
			gridRightPanel.Reposition();
		}
		
		
		private void InstantiateObject(FightClubBattleHeroEntity pData, int pIndex, Transform pParent)
		{
			// Each item is named from its index, so index 2 becomes Item2. The level is passed as
			// text through the name/rank/icon overload of FightClubItem.
			GameObject tObject = Object.Instantiate(objectHeroPrefab) as GameObject;
			tObject.transform.parent = pParent ;
			tObject.transform.localPosition = Vector3.zero;
			tObject.transform.localScale = Vector3.one;
			tObject.name = "Item"+ pIndex.ToString();
			
			FightClubItem tItem = tObject.GetComponent<FightClubItem>();
			
			if(tItem != null)
			{
				tItem.InitData(pData.Name,pData.Level.ToString(),pData.Icon);
			}
		}
		
		public void ButtonExitGetClick()
		{
			// The game context is popped only when more than one is on the stack, so the last
			// context is kept. The popup then closes, and reopening the section also requests
			// fresh racing info.
			if(GameContextManager.Instance.ContextCount >1)
			{
				GameContextManager.Instance.PopContext();
			}
            JALVEDOR.UI.WindowManager.Instance.PopDialog();
			
			
			FightClubSection.OpenWindow();
		}
	}
}
