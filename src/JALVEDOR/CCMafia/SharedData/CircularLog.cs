/*
 * A bounded log in which GetItem(0) is always the newest item; once MaxLength items are held, each
 * new item overwrites the oldest. GetItem on an empty log divides by zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JALVEDOR.CCMafia.SharedData
{
	public class CircularLog<T>		
	{
		private List<T> list;
		private int startIndex;
		public CircularLog(int maxLength)
		{
			MaxLength = maxLength;
			list = new List<T>(maxLength);
		}

		public void Clear()
		{
			list.Clear();
			startIndex = 0;
		}

		public int MaxLength { get; private set; }
		public int Length
		{
			get { return list.Count; }
		}

		public void Back()
		{
			startIndex--;
			if (startIndex < 0)
			{
				startIndex = Length - 1;
			}
		}

		public void Append(T item)
		{
			if (list.Count < MaxLength)
			{
				list.Insert(0, item);
			} else
			{
				// Full example: items [c,b,a] with start 0. Appending d moves start to 2 and
				// writes list[2], so GetItem returns d, c, b.
				Back();
				int idx = GetIndex(0);
				list[idx] = item;
			}
		}

		private int GetIndex(int index)
		{
			return (index + startIndex) % list.Count;
		}

		public T GetItem(int index)
		{
			return list[GetIndex(index)];
		}
	}
}
