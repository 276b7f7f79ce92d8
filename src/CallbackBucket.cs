/*
 * Groups values, here pending callbacks, under a key so that many waiters for the same id can be
 * stored and later fetched and cleared together. Missing keys and null lists both read as empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class CallbackBucket<TKey, TValue> {
	private Dictionary<TKey, List<TValue>> callbacks; // key = building/soldier id; value = list of callbacks

	public CallbackBucket()
	{	
		callbacks = new Dictionary<TKey, List<TValue>>();
	}

	public bool ContainsKey(TKey pKey)
	{
		return callbacks.ContainsKey(pKey);
	}

	public void Add(TKey pKey, TValue pValue)
	{
		if(!callbacks.ContainsKey(pKey) || callbacks[pKey] == null)
			callbacks[pKey]= new List<TValue>(); 
		callbacks[pKey].Add(pValue);
	}

	public int Count(TKey pKey)
	{
		if(!callbacks.ContainsKey(pKey) || callbacks[pKey] == null)
			return 0;
		return callbacks[pKey].Count;
	}

	/// <summary>
	/// Empties the list but keeps the key, so ContainsKey still returns true afterwards.
	/// </summary>
	public void Clear(TKey pKey)
	{
		if(callbacks.ContainsKey(pKey) && callbacks[pKey] != null)
			callbacks[pKey].Clear();
	}

	/// <summary>
	/// Returns the stored list itself, so changes made through it affect the bucket.
	/// </summary>
	public List<TValue> Get(TKey pKey)
	{
		if(callbacks.ContainsKey(pKey) && callbacks[pKey] != null)
			return callbacks[pKey];
		return null;
	}
}
