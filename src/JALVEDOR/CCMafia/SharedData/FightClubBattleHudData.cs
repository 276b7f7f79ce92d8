/*
 * Holds the fight-club battle screen state. MarkHeroMap, keyed by entity Id, holds every candidate
 * hero and is what the deploy and select methods change. DeployItemToBattle copies entries into
 * AttackerHeroMap, while DefenderHeroMap is filled separately by AddHeroEntityToDefenseMap and
 * keyed by HeroId. The entities are shared references, so a flag set through one map shows in the
 * others. The class also keeps the last racing battle response, HP bars, names, honor values and
 * three lists of road points indexed by road type.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.DC;

namespace JALVEDOR.CCMafia.SharedData
{
	public class FightClubBattleHudData
	{
		public const string FIGHT_CLUB_BATTLE_HUD_DATA_ID = "JALVEDOR.SharedData.FightClubBattleHudData";
		public const uint ARENA_BATTLE_TIME = 180u;
		public const uint ARENA_BATTLE_READY = 30u;   //准备时间
		
		private Dictionary <int,FightClubBattleHeroEntity> AttackerHeroMap;
		private Dictionary <int,FightClubBattleHeroEntity> DefenderHeroMap;
		private Dictionary <int, FightClubBattleHeroEntity> MarkHeroMap;
		private MSG_RESP_RACINGBATTLE LastRacingBattle;
		private List< List<FightClubBattleHudData.Point> > Road;
		
		public FightClubBattleHudData()
		{
			this.LastRacingBattle = new MSG_RESP_RACINGBATTLE();
			this.AttackerHeroMap = new Dictionary<int, FightClubBattleHeroEntity>();

			this.DefenderHeroMap = new Dictionary<int, FightClubBattleHeroEntity>();
			this.MarkHeroMap = new Dictionary<int, FightClubBattleHeroEntity>();
			this.Road = new List< List<FightClubBattleHudData.Point> >();
			// Exactly three road types are created. AddRoadPosition accepts only indexes 0 to 2,
			// and ClearRoadData empties the lists but keeps them.
			for(int i = 0; i < 3; ++i)
			{
				List<FightClubBattleHudData.Point>Item = new List<FightClubBattleHudData.Point>();
				this.Road.Add( Item );
			}
			// -1 means no hero is selected; Clear restores it.
			this.CurrentSelectedHeroId = -1;
		}

		public float HpPlayerProgress { get; private set; }
		public float HpEnemyProgress { get; private set; }
		public string PlayerName { get; private set; }
		public string EnemyName { get; private set; }
		public int WinHonor { get; private set; }
		public int LoseHonor { get; private set; }

		public int CurrentSelectedHeroId { get; private set; }

		public void SetPlayerProgress(float pValue)
		{
			this.HpPlayerProgress = pValue;
		}
		public void SetHpEnemyProgress(float pValue)
		{
			this.HpEnemyProgress = pValue;
		}
		public void SetPlayerName( string pValue )
		{
			this.PlayerName = pValue;
		}
		public void SetEnemyName(string pValue)
		{
			this.EnemyName = pValue;
		}
		public void SetWinHonor(int pValue)
		{
			this.WinHonor = pValue;
		}
		public void SetLoseHonor(int pValue)
		{
			this.LoseHonor = pValue;
		}


		public struct Point
		{
			public int X { get; set; }
			public int Y { get; set; }

		}
		/// <summary>
		/// Returns a new list, but the entities in it are the same objects held in the map.
		/// </summary>
		public List<FightClubBattleHeroEntity> GetAttackerHeroList()
		{
			List<FightClubBattleHeroEntity> list = new List<FightClubBattleHeroEntity>();
			foreach( FightClubBattleHeroEntity single in this.AttackerHeroMap.Values )
			{
				list.Add( single );
			}
			return list;
		}


		public void ClearDefenseHeroMap()
		{
			this.DefenderHeroMap.Clear();
		}

		public void AddHeroEntityToDefenseMap(FightClubBattleHeroEntity pData)
		{
			this.DefenderHeroMap[ pData.HeroId ] = pData;
		}

		public List<FightClubBattleHeroEntity> GetDefenseHeroList()
		{
			List<FightClubBattleHeroEntity> pList  = new List<FightClubBattleHeroEntity>();
			foreach( FightClubBattleHeroEntity single in this.DefenderHeroMap.Values )
			{
				pList.Add(single);
			}
			return pList;
		}

		public MSG_RESP_RACINGBATTLE GetRacingBattle()
		{
			return this.LastRacingBattle;
		}

		public void SetLastRacingBattle( MSG_RESP_RACINGBATTLE pValue )
		{
			this.LastRacingBattle = pValue;
		}

		public void Clear()
		{
			// Resets all three hero maps, the road points, the selection and the racing battle.
			// HP, names and honor values are not touched.
			this.ClearData();
			this.ClearRoadData();
			this.CurrentSelectedHeroId = -1;
			this.LastRacingBattle = new MSG_RESP_RACINGBATTLE();
		}

		public List<FightClubBattleHeroEntity> GetDeployItemListInDefense()
		{
			List<FightClubBattleHeroEntity> pList = new List<FightClubBattleHeroEntity>();
			foreach( FightClubBattleHeroEntity single in this.MarkHeroMap.Values )
			{
				// Any marked hero flagged Deployed is listed, including ones deployed through
				// DeployItemToBattle, since both methods set the same flag.
				if( true == single.Deployed )
				{
					pList.Add(single);
				}
			}
			return pList;
		}

		public void DeployItemToDefense(int pHeroId, bool pDeployed)
		{
			// Matches on HeroId rather than the map key and stops at the first match. The same
			// object is written back under its Id, and the break ends the loop before the
			// enumerator advances again.
			foreach( FightClubBattleHeroEntity item in this.MarkHeroMap.Values )
			{
				if( pHeroId == item.HeroId )
				{
					item.Deployed = pDeployed;

					this.MarkHeroMap[ item.Id ] = item;
					break;
				}
			}
		}

		public void DeployItemToBattle(int pHeroId, bool pDeployed)
		{
			// Here pHeroId is used as the MarkHeroMap key. The entity goes into AttackerHeroMap
			// whatever pDeployed is, so undeploying leaves it there until ClearDeployment or
			// ClearData.
			if (this.MarkHeroMap.ContainsKey(pHeroId))
			{
				FightClubBattleHeroEntity item = this.MarkHeroMap[pHeroId];
				if (item != null)
				{
					item.Deployed = pDeployed;
					this.MarkHeroMap[pHeroId] = item;
					this.AttackerHeroMap[pHeroId] = item;
				}
			}
		}

		public bool IsDeployed(int pHeroId)
		{
			if (this.MarkHeroMap.ContainsKey(pHeroId))
			{
				FightClubBattleHeroEntity item = this.MarkHeroMap[pHeroId];
				if (item != null)
				{
					return item.Deployed;
				}
			}
			return false;
		}

		public void DeployItem( int pHeroId, bool pSelected )
		{
			// Single selection: the hero with the matching Id takes pSelected, and every other
			// hero is deselected. CurrentSelectedHeroId follows the match even when pSelected is
			// false, and stays unchanged when nothing matches.
			foreach( FightClubBattleHeroEntity item in this.MarkHeroMap.Values )
			{
				if( pHeroId == item.Id )
				{
					item.Selected = pSelected;
					this.CurrentSelectedHeroId = item.Id;
				}
				else
				{
					item.Selected = false;
				}
			}
		}

		public void ClearDeployment()
		{
			// Unlike ClearData, this keeps the candidate heroes in MarkHeroMap and only resets
			// their flags.
			this.AttackerHeroMap.Clear();
			this.DefenderHeroMap.Clear();

			foreach( FightClubBattleHeroEntity item in this.MarkHeroMap.Values )
			{
				item.Selected = false;
				item.Deployed = false;
			}
		}



		public void ClearRoadData()
		{
			for( int i = 0; i < this.Road.Count; ++i )
			{
				this.Road[i].Clear();
			}
		}

		public int GetRoadTypeCount()
		{
			return this.Road.Count;
		}

		public void AddRoadPosition(int pType, int x, int y)
		{
			// Out-of-range road types are dropped without notice.
			if( pType < 0 || pType >= this.Road.Count )
				return ;

			FightClubBattleHudData.Point pItem = new FightClubBattleHudData.Point();
			pItem.X = x;
			pItem.Y = y;
			this.Road[pType].Add(pItem);
		}

		public void ClearData()
		{
			this.AttackerHeroMap.Clear();
			this.DefenderHeroMap.Clear();
			this.MarkHeroMap.Clear();
		}

		public void RemoveMarkHeroData(int id)
		{
			this.MarkHeroMap.Remove(id);
		}

		public void UpdateMarkHeroData(FightClubBattleHeroEntity pData)
		{
			this.MarkHeroMap[pData.Id] = pData;
		}

		public FightClubBattleHeroEntity GetBattleHeroEntity(int pId)
		{
			if (this.MarkHeroMap.ContainsKey(pId))
			{
				return this.MarkHeroMap[pId];
			}
			return null;
		}

		public int GetHeroCount()
		{
			return this.MarkHeroMap.Count;
		}

		/// <summary>
		/// Returns the live map, so changes made by the caller alter this state.
		/// </summary>
		public Dictionary<int, FightClubBattleHeroEntity> GetHeroEntityMap()
		{
			return this.MarkHeroMap;
		}
	}
}
