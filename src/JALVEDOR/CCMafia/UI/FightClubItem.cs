/*
 * Row for one opponent or battle hero. One InitData overload sets the name, formatted level and
 * icon directly. The other stores a RacingEnemyEntity and an index Id and redraws from them. A
 * click toggles the selection marker and reports the Id and the new state through ItemGetClick.
 */
using UnityEngine;
using System;
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.UI
{
	public class FightClubItem : MonoBehaviour 
	{
		private const int PLAYER_LEVEL_TEXT_ID = 1888;
		private int Id = -1;
		public RacingEnemyEntity Data;
		public UILabel labelName;
		public UILabel labelLevel;
		public UISprite spriteHero;
		public GameObject objectShowSelected;
		
		public Action<int ,bool> ItemGetClick;
		
		// Use this for initialization
		void Awake () {
			// Data starts as an empty entity, so it holds an object before InitData is called.
			Data = new RacingEnemyEntity();
		}
		
		void OnClick()
		{
			// Without a subscriber, a click does nothing, not even toggle the marker.
			if(ItemGetClick != null)
			{
				NGUITools.SetActive(objectShowSelected,!objectShowSelected.activeSelf);
				bool Selected = objectShowSelected.activeSelf;
				ItemGetClick(Id,Selected);
			}
		}
		
		public void SetSelected(bool pSelected)
		{
			NGUITools.SetActive(objectShowSelected,pSelected);
		}
		
		public void InitData(string pName ,string pRankId ,string pIcon)
		{
			labelName.text = pName;
			labelLevel.text = TextHelper.GetFormatedText(PLAYER_LEVEL_TEXT_ID,pRankId);
			spriteHero.spriteName = pIcon; 
			spriteHero.MakePixelPerfect();
		}
		
		public void InitData(RacingEnemyEntity pData, int pId)
		{
			this.Id = pId;
			this.Data = pData;
			UpdateUI();
		}
		
		
		void UpdateUI()
		{
			labelName.text = Data.Name;
			labelLevel.text = Data.RankId.ToString();
			spriteHero.spriteName = Data.IconS;
			
			spriteHero.MakePixelPerfect();
		}
	}
}
