/*
 * Stores the carnival event's open flag and its item list in arrival order. AddEventCarnivalData
 * does not check for duplicates, and GetList hands out the live list. Clear empties the items but
 * leaves the open flag as it was.
 */
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.SharedData
{
	public class EventCarnivalData
	{
		public const string EVENT_CARNIVAL_DATA_ID = "JALVEDOR.SharedData.EventCarnivalData";

		private List<EventCarnivalItemData> EventCarnivalItemList;
		private bool isOpen;

		public EventCarnivalData()
		{
			this.isOpen = false;
			this.EventCarnivalItemList = new List<EventCarnivalItemData>();
		}

		public void SetEventIsOpen(bool pIsOpen)
		{
			this.isOpen = pIsOpen;
		}

		public bool IsOpen
		{
			get
			{
				return this.isOpen;
			}
		}

		public void Clear()
		{
			this.EventCarnivalItemList.Clear();
		}

		public int GetCount()
		{
			return this.EventCarnivalItemList.Count;
		}

		public List<EventCarnivalItemData> GetList()
		{
			return this.EventCarnivalItemList;
		}

		public void AddEventCarnivalData(EventCarnivalItemData pEventItemInfo)
		{
			this.EventCarnivalItemList.Add(pEventItemInfo);
		}
	}
}
