/*
 * Lets threads share a HashSet<T>. Each member wraps its call on the inner set in a using block
 * over a read lock (queries, Count, ToArray) or a write lock (changes), all from one
 * ReaderWriterLockSlim, so the two-step replace methods run as one unit.
 */
using WELTERIA.Core.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace WELTERIA.Core.Collection
{
	public class ConcurrentHashSet<T> : IDisposable
	{
		private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
		private readonly HashSet<T> _hashSet = new HashSet<T>();

		public int Count
		{
			get
			{
				using (_lock.ObtainReadLock())
					return _hashSet.Count;
			}
		}

		public bool Add(T item)
		{
			using (_lock.ObtainWriteLock())
				return _hashSet.Add(item);
		}

		public void Clear()
		{
			using (_lock.ObtainWriteLock())
				_hashSet.Clear();
		}

		public bool Contains(T item)
		{
			using (_lock.ObtainReadLock())
				return _hashSet.Contains(item);
		}

		public void ReplaceOrAddNew(T oldItem, T newItem)
		{
			ReplaceOrAddNew(oldItem, () => newItem);
		}

		/// <summary>
		/// Removing an oldItem that is absent is ignored, and the factory always runs inside the
		/// write lock. If the new item is already present, {a,b} with oldItem a and newItem b ends
		/// as {b}.
		/// </summary>
		public void ReplaceOrAddNew(T oldItem, Func<T> newItemFactory)
		{
			using (_lock.ObtainWriteLock())
			{
				_hashSet.Remove(oldItem);
				_hashSet.Add(newItemFactory.Invoke());
			}
		}

		public bool ReplaceIfExist(T itemToTest, T newItem)
		{
			return ReplaceIfExist(itemToTest, () => newItem);
		}

		/// <summary>
		/// The factory runs only when itemToTest was removed, and true is returned even if the new
		/// item was already present.
		/// </summary>
		public bool ReplaceIfExist(T itemToTest, Func<T> newItemFactory)
		{
			using (_lock.ObtainWriteLock())
			{
				if (_hashSet.Remove(itemToTest))
				{
					_hashSet.Add(newItemFactory.Invoke());
					return true;
				}

				return false;
			}
		}

		public bool Remove(T item)
		{
			using (_lock.ObtainWriteLock())
				return _hashSet.Remove(item);
		}

		public T[] ToArray()
		{
			using (_lock.ObtainReadLock())
				return _hashSet.ToArray();
		}

		public void Dispose()
		{
			_lock.Dispose();
		}
	}
}
