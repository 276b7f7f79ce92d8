/*
 * Models a multi-level task. TaskLevelInfo holds one level's requirements and reward, and
 * ExtendTaskSharedData extends GiftBoxBaseData with progress flags and an ordered list of levels.
 * LevelId is a position in that list, and the entry there is the current level.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.SharedData
{
	public class TaskLevelInfo
	{
		public int RewardAmount;
		public string RewardIcon;
		public int BuildLevel;
		public int BuildID;
		public int FightingPower;
		public int MaxNum;
		public int Num;
		public int SkillID;
		public string Icon;
		public string Comment;
		public int CommentID;

		public bool IsShowHero;
		public bool IsShowGold;

		/// <summary>
		/// RewardIcon, Icon and Num are left unset here, so the two strings start null.
		/// </summary>
		public TaskLevelInfo()
		{
			this.IsShowHero = false;
			this.IsShowGold = false;

			this.RewardAmount = 0;
			this.BuildLevel = 0;
			this.BuildID = 0;
			this.FightingPower = 0;
			this.MaxNum = 0;
			this.SkillID = 0;
			this.Comment = string.Empty;
			this.CommentID = 0;
		}
	}

	public class ExtendTaskSharedData : GiftBoxBaseData
	{
		public int Num;
		public byte LevelId;
		public byte CompleteFlag;
		public byte GainFlag;
		public int MaxLevel;
		public uint NameID;
		public string Name;
		public string HideID;
		public string Icon;
		private List<TaskLevelInfo> LevelInfo;

		public ExtendTaskSharedData()
		{
			this.LevelInfo = new List<TaskLevelInfo>();
			this.Name = string.Empty;
			this.NameID = 0;
			this.MaxLevel = 0;
			this.HideID = string.Empty;
			this.Icon = string.Empty;
		}

		public List<TaskLevelInfo> GetTaskLevelInfoList()
		{
			return this.LevelInfo;
		}

		public void UpdateCurrentLevelInfo(TaskLevelInfo pData)
		{
			// A LevelId at or past the end of the list is ignored here, and GetCurrentLevelInfo
			// returns null for it. For example, with three levels, LevelId 3 has no current entry.
			if (this.LevelId < this.LevelInfo.Count)
			{
				this.LevelInfo[(int)this.LevelId] = pData;
			}
		}

		public TaskLevelInfo GetCurrentLevelInfo()
		{
			TaskLevelInfo result = null;
			int tempLevelId = this.LevelId;
			if (tempLevelId < this.LevelInfo.Count)
			{
				result = this.LevelInfo[tempLevelId];
			}
			return result;
		}

		public void AddLevelInfoItem(TaskLevelInfo pData)
		{
			this.LevelInfo.Add(pData);
		}
	}
}
