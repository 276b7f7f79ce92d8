/*
 * Static helpers shared by the NGUI screens. They cover button graying, layer masks, screen-space
 * bounds, duration text, gem prices, building and mission unlock checks, and hero XP, reputation
 * and sprite-name lookups. Player values are read fresh from DataCenter by string key on each
 * call, and table values come from GameData.Instance. Pooled list items are reused by index and
 * created on demand. Add3dBuildingToRootInUI turns a loaded building model into a UI-layer preview
 * and hands it back through a callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.CCMafia.Asset;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.UI
{
	public class UIUtil
	{
		private const float UI_ADJUSTED_SCALE = 100f;
		private const float UI_ROTATION_ADJUSTMENT_X = 17f;
		private const float UI_ROTATION_ADJUSTMENT_Y = 230f;
		private const float UI_ROTATION_ADJUSTMENT_Z = 17f;
	
		/**
		 *   generic ui button-disabled shade helper methods
		 * */
		public static void SetButtonEnabled(Component obj, bool enabled)
		{
			SetButtonEnabled(obj.gameObject, enabled);
		}
		
		/// <summary>
		/// Either component may be missing, and each is changed only if present: the sprite is
		/// grayed out when disabled, and the BoxCollider is switched off so the button stops
		/// receiving clicks.
		/// </summary>
		public static void SetButtonEnabled(GameObject obj, bool enabled)
		{
			UISprite sprite = obj.GetComponent<UISprite>();
			if(sprite != null){
				sprite.IsGrayscaled = !enabled;
			}
			
			BoxCollider box = obj.GetComponent<BoxCollider>();
			if(box != null){
				box.enabled = enabled;
			}
		}
		
		/// <summary>
		/// Disables the Button UI object. Grays out sprite and disables box collider.
		/// </summary>
		/// <param name='obj'>
		/// Object.
		/// </param>
		public static void SetButtonEnabled(UISprite obj, bool enabled)
		{
			// Unlike the GameObject overload, this one needs a non-null sprite and always sets its
			// grayscale flag.
			obj.IsGrayscaled = !enabled;
			
			BoxCollider box = obj.gameObject.GetComponent<BoxCollider>();
			if(box != null){
				box.enabled = enabled;
			}
		}
		
		//---------------------------------------
		// LAYER MASK CREATION CODE
		//---------------------------------------
		public static int GetLayerMask(string[] layers)
		{
			int[] layerIndexes = new int[layers.Length];
			for(int i = 0; i < layers.Length; i++){
				// NameToLayer gives -1 for an unknown name, and -1 & 31 is 31, so such a name sets
				// bit 31 in the mask.
				layerIndexes[i] = LayerMask.NameToLayer(layers[i]);
			}
			
			return GetLayerMask(layerIndexes);
		}
		
		public static int GetLayerMask(int[] layers)
		{
			int mask = 0x0;
			foreach(int layer in layers){
				// Masking with 31 keeps the shift within 0–31; for example, layers {0, 8} give 1 |
				// 256 = 0x101.
				mask = mask | (1 << (layer & 31));
			}
			return mask;
		}
		//---------------------------------------
		
		
		/// <summary>
		/// Sets the layer recursively to the specified layer
		/// </summary>
		/// <param name="obj">Object to modify (and all its children)</param>
		/// <param name="newLayer">New layer to assign all objects to.</param>
		public static void SetLayerRecursively(GameObject obj, int newLayer)
		{
			obj.layer = newLayer;
			foreach (Transform child in obj.transform) {
				SetLayerRecursively(child.gameObject,newLayer);
			}
		}
		
		//---------------------------------------
		// BOUNDS ON SCREEN HELPERS
		//---------------------------------------
		public static Rect GetBoundsOnScreen(Camera c, Bounds b)
		{
			// Min and max start at the opposite extremes, so the first projected corner sets both.
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
            Vector2 max = new Vector2(float.MinValue, float.MinValue);

            Vector3[] points = new Vector3[8];
            points[0] = new Vector3(b.min.x, b.min.y, b.min.z);
            points[1] = new Vector3(b.min.x, b.min.y, b.max.z);
            points[2] = new Vector3(b.max.x, b.min.y, b.max.z);
            points[3] = new Vector3(b.max.x, b.min.y, b.min.z);
            points[4] = new Vector3(b.min.x, b.max.y, b.min.z);
            points[5] = new Vector3(b.min.x, b.max.y, b.max.z);
            points[6] = new Vector3(b.max.x, b.max.y, b.max.z);
            points[7] = new Vector3(b.max.x, b.max.y, b.min.z);

            foreach (Vector3 point in points) {
                // Each of the eight box corners is projected and its depth dropped, so the Rect is
                // the pixel-space extent of the whole box as seen by camera c.
                Vector2 screenPoint = (Vector2)c.WorldToScreenPoint(point);
                if (max.x <= screenPoint.x) max.x = screenPoint.x;
                if (min.x >= screenPoint.x) min.x = screenPoint.x;
                if (max.y <= screenPoint.y) max.y = screenPoint.y;
                if (min.y >= screenPoint.y) min.y = screenPoint.y;
            }
    
            return new Rect(min.x, min.y, max.x-min.x , max.y-min.y);
		}
		
		public static Vector2 GetClosestCornerToScreenCenter(Rect r)
		{
			return GetClosestCornerToPoint(r, new Vector2(Screen.width*0.5f, Screen.height*0.5f));
		}
		
		/// <summary>
		/// The corners are tried in the order (xMin,yMin), (xMin,yMax), (xMax,yMax), (xMax,yMin),
		/// using squared distance. The comparison is strict, so on a tie the earlier corner wins.
		/// For example, with rect 0,0,10,10 and point (8,1), corner (10,0) scores 5 and beats (0,0)
		/// at 65.
		/// </summary>
		public static Vector2 GetClosestCornerToPoint(Rect r, Vector2 pt)
		{
			Vector2 retVal = Vector2.zero;
			float minDistanceSqrd = float.MaxValue;
			Vector2 testCorner = new Vector2(r.xMin, r.yMin);
			float distanceSqrd = (testCorner-pt).sqrMagnitude;
			if(distanceSqrd < minDistanceSqrd){
				retVal = testCorner;
				minDistanceSqrd = distanceSqrd;
			}
			
			testCorner = new Vector2(r.xMin, r.yMax);
			distanceSqrd = (testCorner-pt).sqrMagnitude;
			if(distanceSqrd < minDistanceSqrd){
				retVal = testCorner;
				minDistanceSqrd = distanceSqrd;
			}
			
			testCorner = new Vector2(r.xMax, r.yMax);
			distanceSqrd = (testCorner-pt).sqrMagnitude;
			if(distanceSqrd < minDistanceSqrd){
				retVal = testCorner;
				minDistanceSqrd = distanceSqrd;
			}
			
			testCorner = new Vector2(r.xMax, r.yMin);
			distanceSqrd = (testCorner-pt).sqrMagnitude;
			if(distanceSqrd < minDistanceSqrd){
				retVal = testCorner;
				minDistanceSqrd = distanceSqrd;
			}
			
			return retVal;
		}
		//---------------------------------------
		
		//---------------------------------------
		// Conversion helpers
		//---------------------------------------
		public static Vector3 FindWorldPosForScreenPoint(Camera camera2D, Vector2 screenPoint, Vector3 baseWorldPos)
		{
			Ray worldRay = camera2D.ScreenPointToRay(screenPoint);
			// The plane faces the camera and passes through baseWorldPos, so the result lies at
			// that depth under the screen point.
			Plane worldPlane = new Plane(-camera2D.transform.forward, baseWorldPos);
			float distance = 0f;
			// The bool result is not checked. A plane behind the ray gives a negative distance,
			// which still lands on the plane, and a parallel ray gives distance 0, which returns
			// the ray origin.
			worldPlane.Raycast(worldRay, out distance);
			Vector3 worldPoint = worldRay.GetPoint(distance);
			
			return worldPoint;
		}
		//---------------------------------------
		
		public static GameObject FindRootObject(GameObject obj)
		{
			// Climbs parents to the top of the hierarchy; an object with no parent is its own
			// root.
			Transform trans = obj.transform;
			while (trans.parent != null)
				trans = trans.parent;
            return trans.gameObject;
		}
		
		public static long GetSimplifiedDurationValue(long durationSeconds)
		{
			// Picks the largest unit the value strictly exceeds and divides with truncation. For
			// example, 90000 s gives 1 (days), while exactly 86400 s falls to hours and gives 24.
			if(durationSeconds > 60*60*24){
				return durationSeconds/(60*60*24);
			} else if(durationSeconds > 60*60){
				return durationSeconds/(60*60);
			} else if(durationSeconds > 60){
				return durationSeconds/(60);
			} else {
				return durationSeconds;
			}
		}
		
		public static string GetTimeString(int pTime)
		{
			TimeSpan time = TimeSpan.FromSeconds(pTime);
			// Hours are taken from TotalHours, not the hours part, so a span under a day shows its
			// full hour count. For example, 3725 s gives 1 hour, 2 minutes, 5 seconds.
			int hours = Mathf.FloorToInt((float)(time.TotalHours));
			int ttlDays = Mathf.FloorToInt((float)(time.TotalDays));
			// The day format shows days, then the hours and minutes left within the day, so
			// seconds are dropped.
			if(ttlDays > 0){
				return TextHelper.GetFormatedText(1827, new object[]{ttlDays, time.Hours, time.Minutes });
			}
			else if(hours > 0){
				return TextHelper.GetFormatedText(1826, new object[]{hours, time.Minutes, time.Seconds });
			}
			else if(time.Minutes > 0){
				return TextHelper.GetFormatedText(1825, new object[]{time.Minutes, time.Seconds });
			}
			return TextHelper.GetFormatedText(1822, new object[]{time.Seconds });
		}
		
		public static int ConvertBuildingTimeToGems(int pSeconds)
		{
			// With h hours, the price is 10h scaled down by half of 10h/(10h+500), plus 1, then
			// truncated. For example, 3600 s gives 10.90, which becomes 10, and 36000 s gives
			// 92.67, which becomes 92; zero seconds costs 1.
			float hours = (pSeconds*1f/(60*60));
			return (int)(hours * 10 * (1 - ((hours * 10 / (hours * 10 + 500))) * 0.5f) + 1);
		}
		
		public static int ConvertSoldierTimeToGems(int pSeconds)
		{
			float hours = (pSeconds*1f/(60*60));
			// Same curve as the building price, but the base rate is 20h while the discount still
			// uses 10h; 3600 s gives 20.80, which becomes 20.
			return (int)(hours * 20 * (1 - ((hours * 10 / (hours * 10 + 500))) * 0.5f) + 1);
		}
		
		public static int ConvertResourceToGems(int pAmount, JALVEDOR.CCMafia.Data.BuildingUpgradeCost.CurrencyType pResourceType)
		{
			// Any currency other than Crystal or Gold leaves maxStorage at 0, which the conversion
			// below treats as full storage.
			int maxStorage = 0;
			DataContainer<PlayerData> playerData = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
			if(pResourceType == BuildingUpgradeCost.CurrencyType.Crystal)
			{
				maxStorage = playerData.Data.MaxMana;
			}
			else if(pResourceType == BuildingUpgradeCost.CurrencyType.Gold)
			{
				maxStorage = playerData.Data.MaxGold;
			}
			
			return ConvertResourceToGems(pAmount, maxStorage);
		}
		
		public static int ConvertResourceToGems(int pAmount, int pMaxStorage)
		{
			float percentage = 0;
			int retval = 0;
			// A zero maximum is priced as full storage, a percentage of 1. A
			// zero amount with a non-zero maximum skips both formulas, and the result is 1.
			percentage = pMaxStorage != 0 ? (pAmount*1f/pMaxStorage) : 1f;
			if (percentage != 0)
			{
				if (percentage > 1)
				{
					// Over-full case: the base is truncated to an int before it is scaled by the
					// percentage. For example, amount 4000 with max 2000 gives base 1.8, which
					// becomes 1, then 1 × 2 + 1 = 3.
					retval = (int)(pAmount*1f/2000 * 0.6f * 1.5f);
					retval = (int)(retval * percentage + 1);
					
				}
				else
				{
					// The price per 2000 units drops as the amount nears the maximum. For example,
					// amount 1000 with max 10000 gives 0.5 × 0.96 × 1.5 + 1 = 1.72, which becomes
					// 1.
					retval = (int)(pAmount*1f/2000 * (1-(percentage*0.4f)) * 1.5f + 1);
				}
			}
			// Any result that truncates to 0 is raised to 1, so the price is never 0 gems.
			if (retval == 0) retval = 1;
			return retval;
		}
		
		public static bool CheckBuildingUpgradeConditions(int pBuildingTypeId, int pLevel)
		{
			var buildingLevelData = GameData.Instance.BuildingData.GetBuildingLevelData(pBuildingTypeId, pLevel);
			var buildingLevelMap = DataCenter.Instance.GetData<Dictionary<int, int>>("JALVEDOR.CCMafia.SharedData.BuildingManagerData.BUILDINGS_LEVEL_TABLE");
	
			// A level with no upgrade condition can always be upgraded.
			if(buildingLevelData.UpgradeCondition == null)
			{
				return true;
			}
			
			// An uninitialized level table, or a required building that is not in it, counts as
			// not met.
			if(!buildingLevelMap.IsInitialized || !buildingLevelMap.Data.ContainsKey(buildingLevelData.UpgradeCondition.BuildingId))
			{
				return false;
			}
						
			return buildingLevelMap.Data[buildingLevelData.UpgradeCondition.BuildingId] >= buildingLevelData.UpgradeCondition.BuildingLevel;
		}
		
		public static BuildingUpgradeCost GetBuildingUpgradeCost(int pBuildingTypeId, int pLevel)
		{
			var buildingLevelData = GameData.Instance.BuildingData.GetBuildingLevelData(pBuildingTypeId, pLevel);
			return buildingLevelData.UpgradeCost;
		}
		
		public static int getPlayerGold()
		{
			return DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData").Data.Gold;
		}
		
		public static int getPlayerMana()
		{
			return DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData").Data.Mana;
		}
		
		public static int getPlayerGems()
		{
			return DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData").Data.Gems;
		}
		
		public static int getPlayerGoldMaxStorage()
		{
			return DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData").Data.MaxGold;
		}
		
		public static int getPlayerManaMaxStorage()
		{
			return DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData").Data.MaxMana;
		}
		
		public static String getAttackRatioString(int pAttackType, int pDefenceType)
		{
			float val = GameData.Instance.AttackRatio.GetRatio(pAttackType,pDefenceType);
			// The ratio is shown as a floored percentage; for example, 1.255 becomes 125.
			return TextHelper.AddPercentSign(Mathf.FloorToInt(val*100));
		}
		
		public static bool isMissionBattleUnlocked(MissionSharedData pMissionData, int pMissionBattleID)
		{
			var cEctypeItem = GameData.Instance.DungenData.GetDungeonBattle(pMissionBattleID);
			
			// LimitID must be a two-element array to restrict anything. Element 0 is passed to
			// GetStarCount and element 1 is the minimum count; without a valid LimitID the battle
			// is unlocked.
			if(!cEctypeItem.HasAttribute(EctypeItemData.EctypeItemAttribute.LimitID)
				|| cEctypeItem.GetAttribute<int[]>(EctypeItemData.EctypeItemAttribute.LimitID).Length != 2){
				return true;	
			}
			
			// When a valid LimitID1 is also present, both star requirements must be met.
			if(cEctypeItem.HasAttribute(EctypeItemData.EctypeItemAttribute.LimitID1)
				&& cEctypeItem.GetAttribute<int[]>(EctypeItemData.EctypeItemAttribute.LimitID1).Length == 2)
			{
				var cLimitID = cEctypeItem.GetAttribute<int[]>(EctypeItemData.EctypeItemAttribute.LimitID);
				var cLimitID1 = cEctypeItem.GetAttribute<int[]>(EctypeItemData.EctypeItemAttribute.LimitID1);
				
				if(pMissionData.GetStarCount(cLimitID[0]) >= cLimitID[1] 
				&& pMissionData.GetStarCount(cLimitID1[0]) >= cLimitID1[1])
				{
					return true;
				}
				return false;
			}
			
			var cLimitIDOnly = cEctypeItem.GetAttribute<int[]>(EctypeItemData.EctypeItemAttribute.LimitID);
			if(pMissionData.GetStarCount(cLimitIDOnly[0]) >= cLimitIDOnly[1])
			{
				return true;
			}
			
			return false;
		}
		
		public static void TrimList<T> (List<T> pList, int pNewCount) where T : MonoBehaviour {
			if(pList.Count > pNewCount)
			{
				// Items are destroyed and removed from the front until Count is at most pNewCount;
				// a negative count empties the list.
				while(pList.Count > pNewCount && pList.Count > 0)
				{
					NGUITools.Destroy(pList[0].gameObject);
					pList.RemoveAt(0);		
				}
			}
		}
		
		public static T GetItem<T>(List<T> pList, int pIndex, GameObject itemRoot, GameObject prefab) where T : MonoBehaviour {
			T tempItem;
			
			// An out-of-range index creates a new item and appends it at the end, not at pIndex.
			// Callers walking indexes 0, 1, 2 in order keep index and position aligned.
			if(pIndex < pList.Count && pIndex >= 0){
				tempItem = pList[pIndex];
			}else{
				tempItem = AddItem<T>(pList, itemRoot, prefab);
			}
			
			return tempItem;
		}
		
		private static T AddItem<T>(List<T> pList, GameObject itemRoot, GameObject prefab) where T : MonoBehaviour {
			// AddChild instantiates the prefab under itemRoot, and the T found on the copy is what
			// goes into the list.
			var tempObj = NGUITools.AddChild(itemRoot, prefab);
			T tempItem = tempObj.GetComponent<T>();
			pList.Add(tempItem);
			return tempItem;
		}
		
		
		public static string getHeroColorBackingSpriteName(HeroQuality pQuality){
			switch(pQuality)
			{
			case HeroQuality.Green: return "frame_tab_green_slice";
			case HeroQuality.Blue: return "frame_tab_blue_slice";
			case HeroQuality.Purple: return "frame_tab_purple_slice";
			}
			// Any quality not listed, here and in the two lookups below, gives an empty sprite
			// name.
			return String.Empty;
		}
		
		public static string getHeroColorInfoBackingSpriteName(HeroQuality pQuality){
			switch(pQuality)
			{
			case HeroQuality.Green: return "panel_green";
			case HeroQuality.Blue: return "panel_blue";
			case HeroQuality.Purple: return "panel_purple";
			}
			return String.Empty;
		}
				
		public static string getHeroColorCornerSpriteName(HeroQuality pQuality){
			switch(pQuality)
			{
			case HeroQuality.Green: return "frame_corner_green";
			case HeroQuality.Blue: return "frame_corner_blue";
			case HeroQuality.Purple: return "frame_corner_purple";
			}
			return String.Empty;
		}
		
		
		/// <summary>
		/// Careers 1 to 5 map to icons; any other value gives an empty name.
		/// </summary>
		public static string GetHeroCareerSpriteName(int pCareer)
		{
			switch(pCareer)
			{
				case 1: return "icon_type_guard";
				case 2: return "icon_type_striker";
				case 3: return "icon_type_trickster";
				case 4: return "icon_type_patch";
				case 5: return "icon_type_boost";
			}
			
			return String.Empty;
		}
		
		public static int GetSkillDisplayXP(int pExp, HeroQuality pQuality){
			var retVal = pExp;
			// Subtracts each level's display width in turn until the remainder no longer fills the
			// next one, which leaves the progress within the current level. For example, widths
			// 100 and 150 with exp 180 give 80.
			for(var i=1; i < GameData.Instance.HeroSkillLevelsData.GetHeroSkillLevelsCount(); i++)
			{
				var dispMaxXP = GetSkillDisplayMaxXP(i, pQuality);
				if(retVal >= dispMaxXP)
				{
					retVal -= dispMaxXP;
				}
				else
				{
					break;
				}
			}
			return retVal;
		}
		
		public static int GetSkillDisplayMaxXP(int pSkillLevel, HeroQuality pQuality){
			float mult = 1.0f;
			// Exp in the table is treated as cumulative, so a level's width is its entry minus the
			// one before. For example, 250 − 100 = 150 is then scaled by the Blue or Purple
			// multiplier; every other quality uses 1.0.
			var retVal = GameData.Instance.HeroSkillLevelsData.GetSkillLevelsDataByIndex(pSkillLevel).Exp;
			if(pSkillLevel > 1){
				retVal -= GameData.Instance.HeroSkillLevelsData.GetSkillLevelsDataByIndex(pSkillLevel - 1).Exp;
			}
			if(pQuality == HeroQuality.Blue){
				mult = GameData.Instance.HeroSkillLevelsData.QualityBlue;
			}
			else if(pQuality == HeroQuality.Purple){
				mult = GameData.Instance.HeroSkillLevelsData.QualityPurple;
			}
			return (int)(retVal * mult);
		}
		
		public static int GetDisplayXP(int pLevel, int pExp)
		{
			if(pLevel == 1)
			{
				return pExp;
			}
			else if (pLevel == GameData.Instance.HeroLevelsData.GetHeroLevelsCount())
			{
				return GetDisplayMaxXP(pLevel);
			}
			
			// Table entry pLevel − 1 is the cumulative Exp the level starts from, so subtracting
			// it gives progress inside the level.
			var nextLevelData = GameData.Instance.HeroLevelsData.GetHeroLevelsData(pLevel -1);
			
			return pExp - nextLevelData.Exp;
		}
		
		public static int GetDisplayMaxXP(int pLevel)
		{

			if(pLevel == 1)
			{
				var currentLevelData = GameData.Instance.HeroLevelsData.GetHeroLevelsData(pLevel);
				return currentLevelData.Exp;
			}
			else if(pLevel == GameData.Instance.HeroLevelsData.GetHeroLevelsCount())
			{
				// The top level has no entry at index pLevel, so its width is taken from the two
				// entries below it instead.
				var currentHeroLevelData = GameData.Instance.HeroLevelsData.GetHeroLevelsData(pLevel-1);
				var nextHeroLevelData = GameData.Instance.HeroLevelsData.GetHeroLevelsData(pLevel-2);
				return currentHeroLevelData.Exp - nextHeroLevelData.Exp;
			}
			
			var currentLevelData1 = GameData.Instance.HeroLevelsData.GetHeroLevelsData(pLevel);

			var nextLevelData1 = GameData.Instance.HeroLevelsData.GetHeroLevelsData(pLevel - 1);



			return currentLevelData1.Exp - nextLevelData1.Exp;
		}
		
		public static int GetHeroReputation(HeroEntity pHeroInfo)
		{
			var data = GameData.Instance.HeroData.GetHeroData(pHeroInfo.HeroID);
			var talent = GameData.Instance.TalentIndexingData.GetTalentData(pHeroInfo.TalentId);
			float skillLevel = pHeroInfo.CalculateSkillLevel();
			float skillLvType = data.SkillLvType;
			float lvl = pHeroInfo.Lvl;
			float lvType = data.LvType;
			float lvKind =  data.LvKind;
			float qualityType = data.QualityType;
			float qualityKind = data.QualityKind;
			float moveSpeed = data.MoveSpeed;
			float speedType = data.SpeedType;
			int battlePower = talent.BattlePower;
			
			// Reputation is battlePower + (skillLevel·skillLvType + lvl·lvType·lvKind/100) ·
			// qualityType·qualityKind/100 + moveSpeed/180·lvl·speedType, floored. For example, 100
			// + (20 + 50)·1 + 10 gives 180.
			float leftTop = skillLevel * skillLvType;
			float rightTop = lvl * lvType * lvKind / 100.0f;
			float middle = qualityType * qualityKind / 100.0f;
			float bottom = (leftTop + rightTop) * middle;
			float total = moveSpeed / 180 * lvl * speedType;
			int result = Mathf.FloorToInt(battlePower + bottom + total);
			
			return result;
		}
		
		public static int GetFlameCount(int pWinFlag)
		{
			// Values of 128 and above carry a record-breaker flag, and the remainder mod 128 is
			// the star value. For example, 200 gives the flag and a value of 72.
			bool doesHaveRecordBreaker = pWinFlag >= 128;
			var StarCount = pWinFlag % 128;
			
			// A value of 50 or less gives 0, exactly 100 gives 3, and 90–99 or 101–127 give 2. A
			// value of 51–89 gives 1, or 2 with the record-breaker flag.
			if(50 < StarCount)
			{
				if(StarCount == 100)
				{
					return 3;
				}else if(90 <= StarCount)
				{
					return 2;
				}else
				{
					return (doesHaveRecordBreaker ? 2 : 1);
				}
			}
			return 0;
		}
		
		public static bool DoesPlayerHaveFighters()
		{
			bool doesHaveSoldiers = DoesPlayerHaveSoldiers();
			// Only living heroes that have a base count here.
			bool doesHaveHeroes = DoesPlayerHaveHeroes(false, false);
			bool doesHaveFighters = doesHaveSoldiers || doesHaveHeroes;
			return doesHaveFighters;
		}
		
		public static bool DoesPlayerHaveSoldiers()
		{
			DataContainer<ICollection<int>> arrayCampIdsContainer = DataCenter.Instance.GetData<ICollection<int>>("JALVEDOR.CCMafia.SharedData.BuildingManagerData.PLAYERS_ARMY_CAMP_IDS");
			
			bool doesHaveSoldierStacks = false;
			// Stops at the first camp with completed soldiers; with no camps the answer is false.
			foreach(int id in arrayCampIdsContainer.Data){
				var armyCampData = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCompletedSoldierSharedDataId(id));
				if(armyCampData.Data.GetCompletedSoldiers().Count > 0){
					doesHaveSoldierStacks = true;
					break;
				}
			}
			
			return doesHaveSoldierStacks;
		}
		
		public static bool DoesPlayerHaveHeroes(bool pDoesIncludeDeadHeroes, bool pDoesIncludeBaselessHeroes)
		{
			DataContainer<PlayerHeroData> heroInfoListContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.CCMafia.SharedData.PlayerHeroData.HERO_INFO_LIST");
			
			bool doesHaveHeroStack = false;
			
			foreach(var stack in heroInfoListContainer.Data.GetHeroMap().Values){
				// A hero counts as alive when DeathEndTime has passed, and as having a base
				// when HeroSiteID is non-zero.
				bool isAlive = stack.DeathEndTime <= Time.GetCurrentTimeStampSec();
				bool aliveSoKeepIfTrue = isAlive;
				bool deadButIncludingDead = !aliveSoKeepIfTrue && pDoesIncludeDeadHeroes;
				bool doesHaveBase = !(stack.HeroSiteID == 0);
				bool baselessButIncludingBaseless = !doesHaveBase && pDoesIncludeBaselessHeroes;
				bool baselessSoKeepIfTrue = doesHaveBase;
				// A hero counts when it is alive or dead heroes are allowed, and when it has a
				// base or baseless heroes are allowed. The scan stops at the first such hero.
				bool shouldIncludeStack = (aliveSoKeepIfTrue || deadButIncludingDead) && (baselessSoKeepIfTrue || baselessButIncludingBaseless);
				if(shouldIncludeStack){
					doesHaveHeroStack = true;
					break;
				}
			}
			
			return doesHaveHeroStack;
		
		}
		
		public static void Add3dBuildingToRootInUI(int pTypeID, int pLevel, int pRenderQueue, GameObject pRoot, Action<GameObject> pAddedCallback, float pScale = 1f)
		{
			// Loading is asynchronous, so the preview is delivered only through pAddedCallback,
			// after this method has returned.
			BuildingAssetManager.Instance.GetBuilding(
				pTypeID, 
				pLevel, 
				GameAssetContext.Base, 
				(obj) => {
					
					GameObject retVal = NGUITools.AddChild(pRoot);
					
					foreach (MeshFilter o in obj.GetComponentsInChildren<MeshFilter>()) {
						
						// Meshes whose names start with GroundPlane are left out of the preview.
						if(o.name.StartsWith("GroundPlane", StringComparison.Ordinal)){
							continue;
						}
						
						GameObject go = o.gameObject;
						Transform trans = go.transform;
						Renderer rend = go.renderer;
						// Each mesh gets its own material copy, so changing its render queue does
						// not touch the shared asset material.
						Material newMat = new Material(rend.sharedMaterial);
						
						go.isStatic = false;
						go.layer = LayerMask.NameToLayer("UI2D");
						
						
						// Only local values are kept across the reparent, so any transforms from
						// the model's intermediate parents are dropped.
						var originalPosition = trans.localPosition;
						var originalRotation = trans.localRotation;
						var originalScale = trans.localScale;
						trans.parent = retVal.transform;
						trans.localPosition = originalPosition;
						trans.localRotation = originalRotation;
						trans.localScale = originalScale;
						newMat.renderQueue = pRenderQueue;
						rend.material = newMat;
						
						// The copied material is not destroyed along with the GameObject, so this
						// component frees it when the mesh is destroyed.
						UIUtil.DisposeMaterial disposeMatComp = go.AddComponent<UIUtil.DisposeMaterial>();
						disposeMatComp.material = newMat;
					}		
					
					// Puts the preview 300 units along the root's z and scales it by 100 × pScale,
					// then tilts it by 17, 230, 17 degrees in local space.
					retVal.transform.localPosition = new Vector3(0f, 00f, 300f);
					retVal.transform.localScale =  new Vector3(100f*pScale, 100f*pScale, 100f*pScale);
					
					retVal.transform.Rotate(new Vector3(17, 230, 17));
					
					// The loaded model is destroyed only after its meshes have been moved out, so
					// the meshes stay alive under retVal.
					GameObject.Destroy(obj);
					
					pAddedCallback(retVal);
				}
			);
		}
		
		public static bool AreMoreHeroSlotsForPurchase()
		{
			DataContainer<PlayerData> playerdata = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
			var chargeHeroNum = playerdata.Data.ChargeHeroNumber;
			var chargeHeroMax = JALVEDOR.CCMafia.Data.GameData.Instance.HeroData.MaxChargeHeroNum;
			// Purchase is possible while the bought count is below the table maximum.
			bool purchaseIsPossible = chargeHeroNum < chargeHeroMax;
			return purchaseIsPossible;
		}
		
		public static int GetTextIndexForNotEnoughHeroSlots()
		{
			bool purchaseIsPossible = AreMoreHeroSlotsForPurchase();
			int index = purchaseIsPossible ? 91003 : 91004;
			return index;
		}
		
		/// <summary>
		/// Owns one runtime-created material and destroys it when its GameObject is destroyed; a
		/// null material is skipped.
		/// </summary>
		private class DisposeMaterial : MonoBehaviour
		{
			[HideInInspector]
			public Material material;
			
			private void OnDestroy()
			{
				if(material != null)
				{
					Destroy(material);
				}
			}
		}
		
	}
}
