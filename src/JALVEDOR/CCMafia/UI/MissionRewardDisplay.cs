/*
 * Shows the gold, crystal, honor and hero-chip rewards of one selected mission battle and starts
 * that battle from the attack button. The instance keeps itself in a static field, so
 * MissionSelectBattleItem can reach it through GetDisplay and call SetData with a battle ID and
 * its own position. Clear passes -1, which hides the panel. Attacking needs at least one try left
 * in the shared mission data.
 */
using UnityEngine;

using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.UI {
	public class MissionRewardDisplay : MonoBehaviour
	{
		public UILabel MoneyLabel;
		public UILabel BoozeLabel;
		public UILabel HonorLabel;
		public UILabel ShardLabel;
		
		[SerializeField] private ParticleSystem UIFX;
		
		int selectedMissionID;
		
		/// <summary>
		/// Each Awake overwrites this, so with several instances GetDisplay returns the last one
		/// awakened, and it returns null before any has awakened.
		/// </summary>
		static MissionRewardDisplay currentDisplay;
		
		void Awake(){
			currentDisplay = this;
		}
		
		public static MissionRewardDisplay GetDisplay(){
			return currentDisplay;
		}
		
		public void Clear(){
			SetData(-1, Vector3.zero);
			MissionSelectBattleItem.Deselect();
		}
		
		public void SetData(int pMissionID, Vector3 pUIFXPosition){
			selectedMissionID = pMissionID;
			// A negative ID, or one missing from the battle ID list, hides the panel and leaves
			// the labels and effect untouched.
			if(selectedMissionID >= 0 && CCMafia.Data.GameData.Instance.DungenData.GetDungeonBattleIds().Contains(selectedMissionID)){
				CCMafia.Data.EctypeItemData pData = CCMafia.Data.GameData.Instance.DungenData.GetDungeonBattle(selectedMissionID);
				MoneyLabel.text = pData.GetAttribute<int>(CCMafia.Data.EctypeItemData.EctypeItemAttribute.Gold).ToString("N0");
				BoozeLabel.text = pData.GetAttribute<int>(CCMafia.Data.EctypeItemData.EctypeItemAttribute.Crystal).ToString("N0");
				HonorLabel.text = pData.GetAttribute<int>(CCMafia.Data.EctypeItemData.EctypeItemAttribute.Honor).ToString();
				ShardLabel.text = TextHelper.GetFormatedText(1839, 0, pData.GetAttribute<int>(CCMafia.Data.EctypeItemData.EctypeItemAttribute.HeroChip));
                NGUITools.SetActive(this.gameObject, true);
				// Stopping and clearing first removes the particles of an earlier selection before
				// the effect is moved and replayed.
				if(UIFX.isPlaying){
					UIFX.Stop();
					UIFX.Clear();
				}
				UIFX.gameObject.transform.position = pUIFXPosition;
				UIFX.Play();
			}else{
                NGUITools.SetActive(this.gameObject, false);
			}
		}
		
		public void OnAttackButtonPress(){
			
			// IDs of zero or below do nothing, including the -1 that Clear leaves.
			if(selectedMissionID <= 0){
				return;
			}
			
			if(DC.DataCenter.Instance.GetData<MissionSharedData>(MissionSharedData.SHARED_DATA).Data.MissionCount > 0){
				
				JALVEDOR.UI.WindowManager.Instance.PopAllDialogs();
				
                // The battle context is pushed only when the loading window calls back, after all
                // dialogs have been closed.
                LoadingSection.OpenWindow(() => {
                    var context = new CCMafia.Context.MissionBattleGameContext(selectedMissionID);
					GameContext.GameContextManager.Instance.PushContext(context);
				}, null);
				
			}else{
				CostPromptPopup.OpenBuyMissionTryWindow();
			}
		}
		
	}
	
}
