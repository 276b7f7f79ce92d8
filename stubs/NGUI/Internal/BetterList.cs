// Stand-in for NGUI's BetterList<T>: a growable list with a public size and an indexer.
using System.Collections.Generic;

public class BetterList<T>
{
	readonly List<T> items = new List<T>();

	/// <summary>Number of items in the list.</summary>
	public int size
	{
		get { return items.Count; }
	}

	/// <summary>The item at pIndex.</summary>
	public T this[int pIndex]
	{
		get { return items[pIndex]; }
	}

	/// <summary>Appends pItem.</summary>
	public void Add(T pItem)
	{
		items.Add(pItem);
	}

	/// <summary>Removes the first occurrence of pItem; true when it was there.</summary>
	public bool Remove(T pItem)
	{
		return items.Remove(pItem);
	}

	/// <summary>Empties the list.</summary>
	public void Clear()
	{
		items.Clear();
	}
}
