/*
 * Describes one carnival event entry for display. The constructor sets every string field to empty
 * and the type to EventTaskType.Normal, so readers see no null text unless a caller assigns one.
 */
using System;

namespace JALVEDOR.CCMafia.SharedData
{
	public class EventCarnivalItemData
	{
		public string ButtonComment;
		public EventTaskType Type;
		public string Name;
		public string Comment;
		public string EventTime;
		public string RewardComment;
		public string TaskId;
		public string ImageIcon;
		public string SmallIcon;
		public string EventTypeComment;
		public string Url;
		public string Remark;

		public EventCarnivalItemData()
		{
			this.ButtonComment = string.Empty;
			this.EventTypeComment = string.Empty;
			this.Type = EventTaskType.Normal;
			this.Name = string.Empty;
			this.Comment = string.Empty;
			this.EventTime = string.Empty;
			this.RewardComment = string.Empty;
			this.TaskId = string.Empty;
			this.ImageIcon = string.Empty;
			this.SmallIcon = string.Empty;
			this.Url = string.Empty;
			this.Remark = string.Empty;
		}
	}
}
