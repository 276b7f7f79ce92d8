/*
 * Caches one page of battle-report emails keyed by AutoId, together with the page number and an
 * unread-mail count. SetCurrentEmailPageID empties the map, so it has to come before the
 * AddEmailData calls for that page. FormateTimeTrim and GetWinFlag are display helpers: the first
 * turns a second count into d/h/m/s text, the second turns a result byte into a ReportWinFlag.
 */
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.SharedData
{
	public class BattleReportData
	{
		public const string BATTLEREPORT_DATA_ID = "JALVEDOR.SharedData.BattleReportData";

		private int currentEmailPageID;
		private int newEmailCount;
		private Dictionary<int, MSG_RESP_EMAILINFO_TEMP> EmailMap;

		public BattleReportData()
		{
			// Both the page ID and the unread count start at -1, and Clear puts them back to -1.
			this.currentEmailPageID = -1;
			this.newEmailCount = -1;
			this.EmailMap = new Dictionary<int, MSG_RESP_EMAILINFO_TEMP>();
		}

		public Dictionary<int, MSG_RESP_EMAILINFO_TEMP> GetCurrentPageEmailInfoMap()
		{
			return this.EmailMap;
		}

		public void Clear()
		{
			this.currentEmailPageID = -1;
			this.newEmailCount = -1;
			this.EmailMap.Clear();
		}

		public MSG_RESP_EMAILINFO_TEMP GetEmailInfoById(int pEmailId)
		{
			MSG_RESP_EMAILINFO_TEMP result = new MSG_RESP_EMAILINFO_TEMP();
			result.Init();
			// A missing ID yields a fresh Init-ed record rather than null.
			if (this.EmailMap.ContainsKey(pEmailId))
			{
				result = this.EmailMap[pEmailId];
			}
			return result;
		}

		public void SetNewMailCount(int pNewMailCount)
		{
			this.newEmailCount = pNewMailCount;
		}

		public int GetNewMailCount()
		{
			return this.newEmailCount;
		}

		public void AddEmailData(MSG_RESP_EMAILINFO_TEMP pEmailData)
		{
			// Only unread entries (ReadFlag 0) lower the count, and the floor below keeps it at
			// zero or above, even when it is still -1. A repeated AutoId replaces the stored email
			// but decrements again.
			if (pEmailData.ReadFlag == 0)
			{
				this.newEmailCount--;
			}
			if (this.newEmailCount < 0)
			{
				this.newEmailCount = 0;
			}
			this.EmailMap[pEmailData.AutoId] = pEmailData;
		}

		public int GetCurrentEmailPage()
		{
			return this.currentEmailPageID;
		}

		public void SetCurrentEmailPageID(int pPageID)
		{
			this.currentEmailPageID = pPageID;
			this.EmailMap.Clear();
		}

		public string FormateTimeTrim(long time, int length)
		{
			// length caps how many units are written, and 0 means no cap. A unit counts only once
			// it is written. Example: 90061 gives 1d1h1m1s, or 1d1h with length 2. 3600 gives
			// 1h00m00s, and 0 gives an empty string.
			long day = time / 3600L / 24L;
			long hour = time / 3600L % 24L;
			long minute = time / 60L % 60L;
			long second = time % 60L;
			string str = string.Empty;
			int num = 1;

			if (day > 0L)
			{
				str = str + day.ToString() + "d";
				num++;
			}
			if (length != 0 && num > length)
			{
				return str;
			}

			if (time >= 3600L)
			{
				if (hour > 0L)
				{
					str = str + hour.ToString() + "h";
				}
				else
				{
					str += "00h";
				}
				num++;
			}
			if (length != 0 && num > length)
			{
				return str;
			}

			if (time >= 60L)
			{
				if (minute > 0L)
				{
					str = str + minute.ToString() + "m";
				}
				else
				{
					str += "00m";
				}
				num++;
			}
			if (length != 0 && num > length)
			{
				return str;
			}

			if (time > 0L)
			{
				if (second > 0L)
				{
					str = str + second.ToString() + "s";
				}
				else
				{
					str += "00s";
				}
			}
			return str;
		}

		public ReportWinFlag GetWinFlag(byte winFlag)
		{
			ReportWinFlag result = new ReportWinFlag(0, 0);
			bool isNight = false;
			// A byte of 128 or more marks night, and the rest is the destroyed percentage. So 188
			// is night at 60% and earns 2 stars, 60 earns 1 star, and anything below 50% earns 0.
			if (winFlag >= 128)
			{
				isNight = true;
				result.DestroyBuildingPer = (int)(winFlag - 128);
			}
			else
			{
				result.DestroyBuildingPer = (int)winFlag;
			}
			if (result.DestroyBuildingPer == 100)
			{
				result.Star = 3;
			}
			else if (result.DestroyBuildingPer >= 90)
			{
				result.Star = 2;
			}
			else if (result.DestroyBuildingPer >= 50)
			{
				if (isNight)
				{
					result.Star = 2;
				}
				else
				{
					result.Star = 1;
				}
			}
			return result;
		}
	}
}
