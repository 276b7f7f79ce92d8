/*
 * Common fields for gift-box entries, shared by subclasses such as ExtendTaskSharedData. New
 * instances start visible but disabled, with type and status None, ID and reward 0, and an empty
 * button title.
 */
using System;


namespace JALVEDOR.CCMafia.SharedData
{
	public class GiftBoxBaseData
	{
		public int Id;
		public string ButtonTitle;
		public bool IsEnable;
		public bool IsVisible;
		public GiftBoxDataStatus Status;
		public GiftBoxDataType Type;
		public int RewardAmount;

		public GiftBoxBaseData()
		{
			this.IsVisible = true;
			this.Id = 0;
			this.RewardAmount = 0;
			this.Type = GiftBoxDataType.None;
			this.Status = GiftBoxDataStatus.None;
			this.ButtonTitle = string.Empty;
			this.IsEnable = false;
		}
	}
}
