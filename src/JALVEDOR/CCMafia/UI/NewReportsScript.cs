/*
 * Shows a badge with the count of new battle report mails, redrawn whenever the shared battle
 * report data changes; Start subscribes and OnDestroy unsubscribes.
 */
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using UnityEngine;

namespace JALVEDOR.CCMafia.UI
{
	public class NewReportsScript : MonoBehaviour
	{
        [SerializeField] private GameObject BackingIcon;
		[SerializeField] private UILabel    CountLabel;
		
		private DataContainer<BattleReportData> battleReportDataContainer;

		void Start()
		{
			battleReportDataContainer = DataCenter.Instance.GetData<BattleReportData>("JALVEDOR.SharedData.BattleReportData");
			battleReportDataContainer.OnDataChanged += OnBattleReportDataGetChanged;
		}
		
		private void OnBattleReportDataGetChanged(BattleReportData pBattleReportData)
		{
			// A count above zero shows the icon and the number; zero hides the icon and blanks the
			// label. Nothing is drawn before the first change.
			if (pBattleReportData.GetNewMailCount() > 0)
			{
				NGUITools.SetActive(BackingIcon, true);
				CountLabel.text = pBattleReportData.GetNewMailCount().ToString();
			}
			else
			{
				NGUITools.SetActive(BackingIcon, false);
				CountLabel.text = string.Empty;
			}
		}
		
		public void Hide()
		{
			NGUITools.SetActive(this.gameObject, false);
		}
		
		void OnDestroy()
		{
			battleReportDataContainer.OnDataChanged -= OnBattleReportDataGetChanged;
		}
	}
}
