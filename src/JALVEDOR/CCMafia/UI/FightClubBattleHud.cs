/*
 * Runs the fight club battle HUD. It fills the player and enemy names and one deploy item per hero
 * from the HUD data, and sets base HP bars from the battle data. Update drives two one-second
 * countdowns: a ready countdown that advances only after the VISIBLE notification and starts the
 * battle at zero, and a battle countdown that asks to exit at zero. Starting, by timer or button,
 * hides the setup controls and hero grid, shows the exit button and notifies START_BATTLE. The
 * exit request is sent at most once, guarded by a flag that the END_BATTLE notification also sets.
 * Every subscription made in Start is removed in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using JALVEDOR.CCMafia.UI;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.FightClub;
using JALVEDOR.DC;
using JALVEDOR.Core;
using JALVEDOR.Network;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
    /// <summary>
    /// Fight club battle hud.
    /// </summary>
    public class FightClubBattleHud : MonoBehaviour
    {
        #region data contain ref
        private DataContainer<FightClubBattleHudData> fightClubBattleHudDataContainer;
        private DataContainer<BattleData>             battleSharedDataContainer;
        #endregion

        #region UI
        /// <summary>
        /// Hashtable to store FightClubDeployItem.
        /// </summary>
        private Hashtable hashtableObject;
        /// <summary>
        /// The object battle hero prefab.
        /// </summary>
        public GameObject  objectBattleHeroPrefab;
   
        /// <summary>
        /// The grid panel.
        /// </summary>
        public UIGrid      gridPanel;         //The instantiated FightClubDeployItem RootObject.

  
        public UILabel     labelPlayerName;
        public UILabel     labelEnemyName;
        /// <summary>
        /// Indexed by team number from 0 to TEAM_COUNT - 1, so it needs an entry for every team
        /// that has building data.
        /// </summary>
        public UIProgressBar[] BaseHpBars;

        #region time
        /// <summary>
        /// Whole seconds left in each countdown; they are decremented once per accumulated second
        /// in Update.
        /// </summary>
        private int      BattleTime;
        private int      BattleReadyTime;

        /// <summary>
        /// Both false means the ready countdown is running. IsInBattle true means the battle
        /// countdown is running. IsBattleReady true with IsInBattle false, as after a disconnect,
        /// stops both.
        /// </summary>
        private bool     IsBattleReady;
        private bool     IsInBattle;

        /// <summary>
        /// Frame time accumulated toward the next one-second tick.
        /// </summary>
        private float    BattleReadyTimeCount;
        private float    BattleTimeCount;
        #endregion

        #region command
        public GameObject objectButtonEditSetup;
        public GameObject objectButtonStart;
        public GameObject objectButtonExit;
        #endregion
        //Countdown
        public UILabel     labelTime;
        #endregion

        /// <summary>
        /// Once true, OnEndFightClubBattle sends nothing more; it is never reset.
        /// </summary>
        private bool isBattleEndedNotificationSent=false;
        /// <summary>
        /// Stays false until the VISIBLE notification, which holds the ready countdown at its start
        /// value.
        /// </summary>
        private bool isVisible;
        //for clock
        private bool shouldShowTime=true;

        private void Start()
        {
            CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_GAMESERVER_LOGINRESP>(OnMessageReceived_MSG_GAMESERVER_LOGINRESP, CCMafiaServerConnection.StateGame);

            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);

            #region data center add event handle function
            // Created before InitHudData, because UpdateItemData reads the table.
            hashtableObject = new Hashtable();

            fightClubBattleHudDataContainer = DataCenter.Instance.GetData<FightClubBattleHudData>("JALVEDOR.SharedData.FightClubBattleHudData");
            fightClubBattleHudDataContainer.OnDataChanged += FightClubHudDataGetChanged;

            InitHudData(fightClubBattleHudDataContainer.Data);
            InitTimeData(fightClubBattleHudDataContainer.Data);

            battleSharedDataContainer = DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData");
            battleSharedDataContainer.OnDataChanged += BattleDataGetChanged;
            #endregion

            NotificationCenter.Instance.AddListener<FightClub.FightClubBattleResult>("JALVEDOR.NC.Context.FightClubContext.PRE_END_BATTLE", BattlePreEndedEventHandler);
            NotificationCenter.Instance.AddListener<FightClub.FightClubBattleResult>("JALVEDOR.NC.Context.FightClubContext.END_BATTLE", OnRequestBattleEnd);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.FightClubContext.VISIBLE", OnLoaded);
        }

        private void OnMessageReceived_MSG_GAMESERVER_LOGINRESP(IMessage pMessage)
        {
            MSG_GAMESERVER_LOGINRESP netMsg = NetMsg.Cast<MSG_GAMESERVER_LOGINRESP>(pMessage);
            // ask to exit battle if needed
            if (netMsg.LoginResult == 0)
            {
                if (GameContextManager.Instance.ContextCount > 1)
                {
                    GameContextManager.Instance.PopContext();
                }

                WindowManager.Instance.PopDialog();
            }
        }

        private void OnGameDisconnect()
        {
            // This pair makes both branches of Update skip, freezing the clock.
            IsInBattle = false;
            IsBattleReady = true;
        }

        private void OnDestroy()
        {
            CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_GAMESERVER_LOGINRESP>(OnMessageReceived_MSG_GAMESERVER_LOGINRESP);

            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);

            #region data center remove event handle function
            // Only empties the table; the item objects themselves are not destroyed here.
            hashtableObject.Clear();

            fightClubBattleHudDataContainer.OnDataChanged -= FightClubHudDataGetChanged;
            battleSharedDataContainer.OnDataChanged -= BattleDataGetChanged;
            #endregion
		
            NotificationCenter.Instance.RemoveListener<FightClub.FightClubBattleResult>("JALVEDOR.NC.Context.FightClubContext.PRE_END_BATTLE", BattlePreEndedEventHandler);
            NotificationCenter.Instance.RemoveListener<FightClub.FightClubBattleResult>("JALVEDOR.NC.Context.FightClubContext.END_BATTLE", OnRequestBattleEnd);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.FightClubContext.VISIBLE", OnLoaded);
        }

        private void OnLoaded()
        {
            isVisible = true;
        }

        public void BattlePreEndedEventHandler(FightClub.FightClubBattleResult pResult)
        {
            NGUITools.SetActive(objectButtonExit, false);
            // The handler removes itself, so only the first PRE_END_BATTLE hides the exit button.
            NotificationCenter.Instance.RemoveListener<FightClub.FightClubBattleResult>("JALVEDOR.NC.Context.FightClubContext.PRE_END_BATTLE", BattlePreEndedEventHandler);
        }

        private void OnRequestBattleEnd(FightClub.FightClubBattleResult pResult)
        {
            // Blocks any further exit request from the timer or the button. It also stops label
            // updates while the battle countdown keeps running.
            isBattleEndedNotificationSent = true;
            shouldShowTime=false;
        }

        /// <summary>
        /// The ready clock is formatted with length 1 and the battle clock with length 2.
        /// </summary>
        private string GetTimeFormate(int pTime, int pLength)
        {
            return TextHelper.FormateTimeTrim(pTime, pLength);
        }

        /// <summary>
        /// Sets the show time.
        /// </summary>
        /// <param name="pTime">P time.</param>
        private void SetTime(int pTime, int pLength)
        {
            if (labelTime == null)
            {
                return;
            }

            labelTime.text = GetTimeFormate(pTime, pLength);
        }
        /// <summary>
        /// Update this instance.
        /// </summary>
        private void Update()
        {
            if (!IsBattleReady && !IsInBattle)
            {
                if(!isVisible){
                    return;
                }

                BattleReadyTimeCount += Time.deltaTime;

                // The accumulator is reset to 0 rather than reduced by 1, so leftover frame time
                // is dropped and each tick takes at least a full second.
                if (BattleReadyTimeCount >= 1)
                {
                    BattleReadyTimeCount = 0;

                    BattleReadyTime -= 1;

                    if (BattleReadyTime <= 0)
                    {
                        OnStartFightClubBattle();
                    }

                    SetTime(BattleReadyTime, 1);
                }
            }

            if (IsInBattle)
            {
                BattleTimeCount += Time.deltaTime;

                if (BattleTimeCount >= 1)
                {
                    BattleTimeCount = 0;
                    BattleTime -= 1;

                    // BattleTime keeps falling below zero and this call repeats on each tick, but
                    // the sent flag limits the notification to one.
                    if (BattleTime <= 0)
                    {
                        OnEndFightClubBattle();
                    }

                    if (shouldShowTime)
                    {
                        SetTime(BattleTime, 2);
                    }
                }
            }
        }

        private void OnEndFightClubBattle()
        {
            if (!isBattleEndedNotificationSent)
            {
                isBattleEndedNotificationSent = true;
                // notify to exit battle
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.EXIT_BATTLE");
            }
        }

        /// <summary>
        /// Also reachable from the Start button during the ready phase. BattleTime is not reset
        /// here, so the battle lasts whatever InitTimeData set. Resetting BattleTimeCount makes the
        /// first battle tick a full second.
        /// </summary>
        private void OnStartFightClubBattle()
        {
            IsBattleReady = true;

            IsInBattle = true;

            BattleReadyTime = 0;
            BattleTimeCount = 0;

            SetTime(BattleTime, 2);

            NGUITools.SetActive(objectButtonEditSetup, false);
            NGUITools.SetActive(objectButtonStart, false);
            NGUITools.SetActive(objectButtonExit, true);

            NGUITools.SetActive(gridPanel.gameObject, false);

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.START_BATTLE");
        }

        private void InitTimeData(FightClubBattleHudData pData)
        {
            IsBattleReady    = false;
            IsInBattle       = false;
            BattleReadyTimeCount = 0;

            // Both lengths come from FightClubBattleHudData constants truncated to whole seconds.
            BattleTime          = (int)FightClubBattleHudData.ARENA_BATTLE_TIME;
            BattleReadyTime     = (int)FightClubBattleHudData.ARENA_BATTLE_READY;
            SetTime(BattleReadyTime, 1);
        }

        /// <summary>
        /// Unlike the change handler below, this repositions the grid after adding items. Items
        /// that appear only through later changes are not repositioned.
        /// </summary>
        private void InitHudData(FightClubBattleHudData pData)
        {
            labelPlayerName.text = pData.PlayerName;
            labelEnemyName.text = pData.EnemyName;

            Dictionary<int, FightClubBattleHeroEntity> map = pData.GetHeroEntityMap();

            foreach (FightClubBattleHeroEntity findEntity in map.Values)
            {
                UpdateItemData(findEntity);
            }

            gridPanel.Reposition();

        }

        private void FightClubHudDataGetChanged(FightClubBattleHudData pData)
        {
            labelPlayerName.text = pData.PlayerName;
            labelEnemyName.text = pData.EnemyName;

            Dictionary<int, FightClubBattleHeroEntity> map = pData.GetHeroEntityMap();

            foreach (FightClubBattleHeroEntity findEntity in map.Values)
            {
                UpdateItemData(findEntity);
            }
        }

        /// <summary>
        /// Teams with no building entry keep their bar's previous value. The health ratio is cast
        /// to float before it goes to the bar.
        /// </summary>
        private void BattleDataGetChanged(BattleData pData)
        {
            for(int i = 0; i < FightClubConsts.TEAM_COUNT; ++i)
            {
                if(pData.BuildingData.ContainsKey(i))
                {
                    float hpBarValue = (float)(pData.BuildingData[i].Health / pData.BuildingData[i].MaxHealth);
                    BaseHpBars[i].value = hpBarValue;
                }
            }
        }

        /// <summary>
        /// Update the item data.
        /// </summary>
        /// <param name="pData">P data.</param>
        private void UpdateItemData(FightClubBattleHeroEntity pData)
        {         
            // Items are keyed by hero Id, so a hero already shown is refreshed in place instead of
            // duplicated.
            if (hashtableObject.Contains(pData.Id))
            {
                FightClubDeployItem findItem = hashtableObject[pData.Id] as FightClubDeployItem;

                if (findItem != null)
                {
                    findItem.InitData(pData);
                }

                return;
            }        

            if (objectBattleHeroPrefab == null)
            {
                return;
            }

            GameObject findItemObject = GameObject.Instantiate(objectBattleHeroPrefab) as GameObject;

            findItemObject.transform.parent           = gridPanel.transform;
            findItemObject.transform.localPosition    = Vector3.zero;
            findItemObject.transform.localScale       = Vector3.one;

            // The position is padded to two digits, so 7 gives "07_Item" and 12 gives "12_Item";
            // positions 0 to 99 get names of equal width.
            if (pData.PositionIndex < 10)
            {
                findItemObject.name = "0" + pData.PositionIndex.ToString() + "_Item";
            }
            else
            {
                findItemObject.name = pData.PositionIndex.ToString() + "_Item";
            }

            FightClubDeployItem newItem = findItemObject.GetComponent<FightClubDeployItem>();

            // Tracked only when the prefab has the component. Otherwise the object stays in the
            // grid untracked, and a later update for this Id creates another one.
            if (newItem != null)
            {
                newItem.InitData(pData);
                hashtableObject[pData.Id] = newItem;
            }                
        }

        /// <summary>
        /// On button edit setup UI click.
        /// </summary>
        public void ButtonEditSetupGetClick()
        {
            // Only broadcasts the request; this HUD's timers and items stay as they are.
            NotificationCenter.Instance.Notify( "JALVEDOR.NC.Context.FightClubContext.CLEAR_DEPLOYMENT" );
        }

        /// <summary>
        /// On button ending battle UI click.
        /// </summary>
        public void ButtonEndingBattleGetClick()
        {
            OnEndFightClubBattle();
        }

        public void ButtonStartGetClick()
        {
            OnStartFightClubBattle();
        }

    }
}
