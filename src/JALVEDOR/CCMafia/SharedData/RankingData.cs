using System;

namespace JALVEDOR.CCMafia.SharedData
{
	/// <summary>
	/// Ranking data.
	/// </summary>
	public class RankingData
	{
		public const string RANKING_DATA_ID = "JALVEDOR.SharedData.RankingData";

		/// <summary>
		/// Gets or sets the current page.
		/// -2 is for ranking request fail
		/// -1 is for temp is requesting
		///  0 page number start at 0
		/// </summary>
		/// <value>The current page.</value>
		public int nCurPage = -2;
		/// <summary>
		/// Gets or sets the sum page.
		/// -2 is for ranking request fail
		/// -1 is for temp is requesting
		///  sum page default is from 1
		/// </summary>
		/// <value>The sum page.</value>
		public int nSumPage = -2;

		/// <summary>
		/// Gets or sets the data length
		/// </summary>
		/// <value>The length of the data.</value>
		public int nDataLen;

		/// <summary>
		/// Gets or sets the type of the data.
		/// </summary>
		/// <value>The type of the data.</value>
		public RankingDataType DataType;

		/// <summary>
		/// Gets or sets the data.
		/// </summary>
		/// <value>The data.</value>
		public MSG_RANKUSERINFO[] Data;
		private bool isFightClubBuildingAvaiable;
		public RankingData()
		{
			// The array has a fixed size of 10, one ranking page; Clear refills every slot with an
			// initialized entry.
			Data 			= new MSG_RANKUSERINFO[10];
			Clear();
		}
		/// <summary>
		/// Clear this instance.
		/// </summary>
		public void Clear()
		{
			// Clear also resets the fight club flag, but it leaves nCurPage, nSumPage and nDataLen
			// unchanged.
			isFightClubBuildingAvaiable = false;
			for (int i = 0; i < 10; ++i)
			{
				Data[i] = new MSG_RANKUSERINFO();
				Data[i].Init();
			}
		}
		public void SetFightClubBuildingAvailable()
		{
			isFightClubBuildingAvaiable = true;
		}

		public void RetFightClubBuildingAvailable()
		{
			isFightClubBuildingAvaiable = false;
		}

		public bool IsFightClubBuildingAvailable
		{
			get
			{
				return isFightClubBuildingAvaiable;
			}
		}

		public void UpdateData(MSG_RESP_RANKINFO pMsg)
		{
			nCurPage 		= pMsg.PageId;
			// Type 0 maps to Ranking (power); any other value maps to Arena (honor).
			DataType 		= pMsg.Type == 0 ? RankingDataType.Ranking : RankingDataType.Arena;
			// A part page counts as a page: 25 users give 3 pages, 20 users give 2.
			if (pMsg.UserCount % 10 != 0)
			{
				nSumPage = pMsg.UserCount / 10 + 1;
			}
			else
			{
				nSumPage = pMsg.UserCount / 10;
			}
			nDataLen = pMsg.DataLen;
			// DataLen has to be 10 or less, the size of Data; slots past DataLen keep the values
			// they held before.
			for (int i = 0; i < nDataLen; ++i)
			{
				Data[i]	= pMsg.Data[i];
			}
		}
	}
}
