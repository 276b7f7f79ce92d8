using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
namespace JALVEDOR.AI
{
	/// <summary>
	/// A faster replacement for List. Does not provide range checking when accessing values.
	/// General rule of thumb when dealing with C# code is to never use anything from System.Collections.Generic as non-generated code is sorely lacking in terms of performance.
	/// </summary>
	public class AStarList<T> : System.Collections.IEnumerable, IList<T>
	{
		/// <summary>
		/// Backing array; null until the first Add or Reserve. Only the first size slots hold live
		/// items, the rest is spare capacity.
		/// </summary>
		T[] buffer;
		int size = 0;

		/// <summary>
		/// Convert to an array.
		/// </summary>
		public T[] ToArray () { Trim(); return buffer; }

		public int Count { get { return size; } }

		[DebuggerHidden]
		[DebuggerStepThrough]
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			if (buffer != null)
			{
				for (int i = 0; i < size; ++i)
					yield return buffer[i];
			}
		}

		[DebuggerHidden]
		[DebuggerStepThrough]
		public IEnumerator<T> GetEnumerator ()
		{
			if (buffer != null)
			{
				for (int i = 0; i < size; ++i)
					yield return buffer[i];
			}
		}

		public bool IsReadOnly { get { return false; } }

		public void CopyTo (T[] array, int arrayIndex)
		{
			// Copies only as many items as fit after arrayIndex; the rest are dropped silently.
			for (int i = 0, j = System.Math.Min(size, array.Length - arrayIndex); i < j; ++i)
			{
				array[arrayIndex + i] = buffer[i];
			}
		}

		/// <summary>
		/// Direct array access. Be very careful with this!
		/// </summary>
		[DebuggerHidden]
		public T this[int i]
		{
			// No range check: indices between size and buffer.Length read stale or default values
			// instead of throwing.
			get { return buffer[i]; }
			set { buffer[i] = value; }
		}

		/// <summary>
		/// Helper function that expands the size of the array, maintaining the content.
		/// </summary>
		void AllocateMore ()
		{
			// Capacity doubles with a floor of 32, e.g. 32, 64, 128.
			T[] newList = (buffer != null) ? new T[Mathf.Max(buffer.Length << 1, 32)] : new T[32];
			if (buffer != null && size > 0) buffer.CopyTo(newList, 0);
			buffer = newList;
		}

		/// <summary>
		/// Trim the unnecessary memory, resizing the buffer to be of 'Length' size.
		/// Call this function only if you are sure that the buffer won't need to resize anytime soon.
		/// </summary>
		void Trim ()
		{
			if (size > 0)
			{
				if (size < buffer.Length)
				{
					T[] newList = new T[size];
					for (int i = 0; i < size; ++i) newList[i] = buffer[i];
					buffer = newList;
				}
			}
			else buffer = null;
		}

		/// <summary>
		/// Sets capacity to exactly pSize. Shrinking below size drops the tail, e.g. size 40 with
		/// Reserve(32) keeps the first 32.
		/// </summary>
		public void Reserve(int pSize)
		{
			if (buffer != null && buffer.Length == pSize)
				return;
				
			T[] newList = new T[pSize];
			if (buffer != null)
			{
				size = Mathf.Min(pSize, size);
				for (int i = 0; i < size; ++i) newList[i] = buffer[i];
			}
			buffer = newList;
		}

		/// <summary>
		/// Reverse the order of the items in the list.
		/// </summary>
		public void Reverse ()
		{
			if (buffer != null)
			{
				int half = this.size >> 1;
				for (int i = 0; i < half; ++i)
				{
					T temp = buffer[i];
					buffer[i] = buffer[this.size - 1 - i];
					buffer[this.size - 1 - i] = temp;
				}
			}
		}

		/// <summary>
		/// Keeps the buffer and its old references; use Release to free them.
		/// </summary>
		public void Clear() { size = 0; }

		/// <summary>
		/// Clear the array and release the used memory.
		/// </summary>
		public void Release() { size = 0; buffer = null; }

		/// <summary>
		/// Add the specified item to the end of the list.
		/// </summary>
		public void Add (T item)
		{
			if (buffer == null || size == buffer.Length) AllocateMore();
			buffer[size++] = item;
		}
		
		/// <summary>
		/// Insert the specified item at the given index, or add it to the end if the index is past the end.
		/// </summary>
		public void Insert (int index, T item)
		{
			// Grows first because shifting right writes into buffer[size].
			if (buffer == null || size == buffer.Length) AllocateMore();

			// An index at or past the end appends instead.
			if (index < size)
			{
				for (int i = size; i > index; --i)
				{
					this.buffer[i] = buffer[i-1];
				}
				this.buffer[index] = item;
				++size;
			}
			else
			{
				Add(item);
			}
		}

		/// <summary>
		/// Returns 'true' if the specified item is within the list.
		/// </summary>
		public bool Contains (T item)
		{
			if (buffer == null) return false;
			for (int i = 0; i < size; ++i)
				if (buffer[i].Equals(item))
					return true;
			return false;
		}

		/// <summary>
		/// Remove the specified item from the list. Note that RemoveAt() is faster and is advisable if you already know the index.
		/// </summary>
		public bool Remove (T item)
		{
			if (buffer != null)
			{
				EqualityComparer<T> comp = EqualityComparer<T>.Default;

				for (int i = 0; i < size; ++i)
				{
					if (comp.Equals(buffer[i], item))
					{
						--size;
						buffer[i] = default(T);
						for (int b = i; b < size; ++b) buffer[b] = buffer[b+1];
						// Clears the vacated last slot so the list holds no stray reference.
						buffer[size] = default(T);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Truncate the list by resetting it's end to newSize. This function does not release any memory.
		/// </summary>
		public void Truncate (int newsize)
		{
			if (newsize < size) size = newsize;
		}

		/// <summary>
		/// Remove an element at the specified index.
		/// </summary>
		public void RemoveAt (int index)
		{
			if (buffer != null && index < size)
			{
				--size;
				buffer[index] = default(T);
				for (int b = index; b < size; ++b) buffer[b] = buffer[b+1];
				buffer[size] = default(T);
			}
		}

		/// <summary>
		/// Remove an element at the specified index.
		/// </summary>
		public void RemoveAtIgnoreOrdering (int index)
		{
			if (buffer != null && index < size)
			{
				--size;
				// Moves the last item into the hole, so removal is O(1) but order changes.
				buffer[index] = buffer[size];
				buffer[size] = default(T);
			}
		}

		/// <summary>
		/// Remove the last entry from the list.
		/// </summary>
		public T Pop ()
		{
			if (buffer != null && size != 0)
			{
				T val = buffer[--size];
				buffer[size] = default(T);
				return val;
			}
			return default(T);
		}

		/// <summary>
		/// Returns the index of the specified item, or -1 if it is not in the list.
		/// </summary>
		public int IndexOf (T item)
		{
			for (int i = 0; i < size; ++i)
				if (buffer[i].Equals(item))
					return i;
			return -1;
		}

		// Implemented bubble sort as C#'s list.Sort sometimes allocates memory
		[DebuggerHidden]
		[DebuggerStepThrough]
		public void Sort (CompareFunc comparer)
		{
			int start = 0;
			// An empty or one-item list gives max <= 0 and the loop never runs.
			int max = size - 1;
			bool changed = true;

			while (changed)
			{
				changed = false;

				for (int i = start; i < max; ++i)
				{
					// Swaps only on > 0, so equal items keep their relative order.
					if (comparer(buffer[i], buffer[i + 1]) > 0)
					{
						T temp = buffer[i];
						buffer[i] = buffer[i + 1];
						buffer[i + 1] = temp;
						changed = true;
					}
					else if (!changed)
					{
						// While no swap has happened in this pass, the next pass may start one
						// before the first out-of-order pair.
						start = (i == 0) ? 0 : i - 1;
					}
				}
			}
		}

		/// <summary>
		/// Comparison function should return -1 if left is less than right, 1 if left is greater, and 0 if they match.
		/// </summary>
		public delegate int CompareFunc (T left, T right);
	}
}
