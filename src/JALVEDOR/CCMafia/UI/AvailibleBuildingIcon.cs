/*
 * Shows a badge with how many shop buildings in one category can still be built, and hides it
 * while the tutorial is incomplete. Awake fetches the available-store-buildings container from
 * DataCenter, subscribes to its changes and runs the counter once right away; Start hooks the
 * tutorial event, and OnDestroy removes both handlers. The label text doubles as state: it is
 * empty exactly when the count is zero, and the tutorial handler reads it.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.CCMafia.Tutorial;
using JALVEDOR.CCMafia.Data;
using static JALVEDOR.CCMafia.SharedData.BuildingManagerData;
using JALVEDOR.DC;

namespace JALVEDOR.CCMafia.UI
{
	public class AvailibleBuildingIcon : MonoBehaviour
	{
		public enum ShopCatagory
		{
			All = 0,
			Resource,
			Offence,
			Defence
		}
		public UILabel AmountLabel;
		public GameObject BackSprite;
		
		private DataContainer<Dictionary<int, ShopBuildingInfo>> buildingsDataContainer;

		public ShopCatagory Catagory = ShopCatagory.All;

		void Awake ()
		{			
			buildingsDataContainer = DataCenter.Instance.GetData<Dictionary<int, ShopBuildingInfo>>("JALVEDOR.CCMafia.SharedData.BuildingManagerData.AVAILABLE_STORE_BUILDINGS");
			buildingsDataContainer.OnDataChanged += AvailibleBuildingDataChangeHandler;
			AvailibleBuildingDataChangeHandler (buildingsDataContainer.Data);
		}

		void Start ()
		{
			TutorialManager.Instance.TutorialCompletely += OnTutorialCompletely;
		}
		
		/// <summary>
		/// Counts entries whose ID belongs to Catagory and whose builtCount is below buildingMax.
		/// For example, built/max pairs of 2/2, 0/1 and 1/3 give "2". A zero count clears the label
		/// and hides the back sprite.
		/// </summary>
		void AvailibleBuildingDataChangeHandler(Dictionary<int, ShopBuildingInfo> pAvailibleBuildingDictionary)
		{
			int count = 0;
			foreach (KeyValuePair<int,ShopBuildingInfo> building in pAvailibleBuildingDictionary) {
				if (IsInCatagory (building.Key)) {
					if (building.Value.builtCount < building.Value.buildingMax) {
						count++;
					}	
				}
			}
			
			if(count > 0){
				AmountLabel.text = count.ToString();
				NGUITools.SetActive(BackSprite,true);
			}else{
				AmountLabel.text = string.Empty;
				NGUITools.SetActive(BackSprite,false);
			}
		}

		/// <summary>
		/// On false, hides the label and the back sprite. On true, shows them again only if the
		/// label holds a count.
		/// </summary>
		void OnTutorialCompletely (bool pCompletely)
		{
			if (pCompletely) {
				if (!string.IsNullOrEmpty (AmountLabel.text)) {
					NGUITools.SetActive (BackSprite, true);
					NGUITools.SetActive (AmountLabel.gameObject, true);
				}
			} else {
				NGUITools.SetActive (AmountLabel.gameObject, false);
				NGUITools.SetActive (BackSprite, false);
			}
		}

		/// <summary>
		/// Gathers shop category IDs 1, 2 and 3 for Resource, Offence and Defence; All gathers all
		/// three lists before the linear search.
		/// </summary>
		bool IsInCatagory(int pID){
			List<int> tempList = new List<int>();
			if (Catagory == ShopCatagory.Resource || Catagory == ShopCatagory.All) {
						tempList.AddRange (GameData.Instance.ShopData.getBuildingCatagoryBuildingIDS (1));
			}
			
			if (Catagory == ShopCatagory.Offence || Catagory == ShopCatagory.All) {
					tempList.AddRange(GameData.Instance.ShopData.getBuildingCatagoryBuildingIDS (2));
			}
			
			if (Catagory == ShopCatagory.Defence || Catagory == ShopCatagory.All) {
					tempList.AddRange ( GameData.Instance.ShopData.getBuildingCatagoryBuildingIDS (3));
			}
			
			foreach (int item in tempList) {
					if (item == pID) {
							return true;
					}
			}

			return false;
		}

		void OnDestroy ()
		{
			TutorialManager.Instance.TutorialCompletely -= OnTutorialCompletely;
			buildingsDataContainer.OnDataChanged -= AvailibleBuildingDataChangeHandler;
		}
	}
}
