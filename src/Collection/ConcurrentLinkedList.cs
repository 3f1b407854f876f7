/*
 * Lets threads share a LinkedList<T> by wrapping each call on it in a using block over a read or
 * write lock from one ReaderWriterLockSlim. Callers work with the list's own LinkedListNode
 * objects, which First, Last and the Find methods hand out and the node overloads take back. Once
 * such a node has been returned, following Next or Previous from it happens outside any lock taken
 * here.
 */
using WELTERIA.Core.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace WELTERIA.Core.Collection
{
	public class ConcurrentLinkedList<T> : IDisposable
	{
		private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
		private readonly LinkedList<T> _linkedList = new LinkedList<T>();

		public int Count
		{
			get
			{
				using (_lock.ObtainReadLock())
					return _linkedList.Count;
			}
		}

		public LinkedListNode<T> First
		{
			get
			{
				using (_lock.ObtainReadLock())
					return _linkedList.First;
			}
		}

		public LinkedListNode<T> Last
		{
			get
			{
				using (_lock.ObtainReadLock())
					return _linkedList.Last;
			}
		}

		/// <summary>
		/// LinkedList throws InvalidOperationException when node is not in this list or when
		/// newNode already belongs to a list.
		/// </summary>
		public void AddAfter(LinkedListNode<T> node, LinkedListNode<T> newNode)
		{
			using (_lock.ObtainWriteLock())
				_linkedList.AddAfter(node, newNode);
		}

		public LinkedListNode<T> AddAfter(LinkedListNode<T> node, T value)
		{
			using (_lock.ObtainWriteLock())
				return _linkedList.AddAfter(node, value);
		}

		public void AddBefore(LinkedListNode<T> node, LinkedListNode<T> newNode)
		{
			using (_lock.ObtainWriteLock())
				_linkedList.AddBefore(node, newNode);
		}

		public LinkedListNode<T> AddBefore(LinkedListNode<T> node, T value)
		{
			using (_lock.ObtainWriteLock())
				return _linkedList.AddBefore(node, value);
		}

		public void AddFirst(LinkedListNode<T> node)
		{
			using (_lock.ObtainWriteLock())
				_linkedList.AddFirst(node);
		}

		public LinkedListNode<T> AddFirst(T value)
		{
			using (_lock.ObtainWriteLock())
				return _linkedList.AddFirst(value);
		}

		public void AddLast(LinkedListNode<T> node)
		{
			using (_lock.ObtainWriteLock())
				_linkedList.AddLast(node);
		}

		public LinkedListNode<T> AddLast(T value)
		{
			using (_lock.ObtainWriteLock())
				return _linkedList.AddLast(value);
		}

		public void Clear()
		{
			using (_lock.ObtainWriteLock())
				_linkedList.Clear();
		}

		public bool Contains(T value)
		{
			using (_lock.ObtainReadLock())
				return _linkedList.Contains(value);
		}

		public LinkedListNode<T> Find(T value)
		{
			using (_lock.ObtainReadLock())
				return _linkedList.Find(value);
		}

		public LinkedListNode<T> FindLast(T value)
		{
			using (_lock.ObtainReadLock())
				return _linkedList.FindLast(value);
		}

		/// <summary>
		/// Remove then AddFirst reuses the same node object, so references that callers hold stay
		/// valid: for a,b,c and the node of c, the result is c,a,b. A null node on an empty list
		/// matches the null First, and nothing happens.
		/// </summary>
		public void MoveToFirst(LinkedListNode<T> node)
		{
			using (_lock.ObtainWriteLock())
			{
				if (!ReferenceEquals(_linkedList.First, node))
				{
					_linkedList.Remove(node);
					_linkedList.AddFirst(node);
				}
			}
		}

		public void MoveToLast(LinkedListNode<T> node)
		{
			using (_lock.ObtainWriteLock())
			{
				if (!ReferenceEquals(_linkedList.Last, node))
				{
					_linkedList.Remove(node);
					_linkedList.AddLast(node);
				}
			}
		}

		public void Remove(LinkedListNode<T> node)
		{
			using (_lock.ObtainWriteLock())
				_linkedList.Remove(node);
		}

		/// <summary>
		/// Removes only the first node whose value equals value.
		/// </summary>
		public bool Remove(T value)
		{
			using (_lock.ObtainWriteLock())
				return _linkedList.Remove(value);
		}

		/// <summary>
		/// On an empty list LinkedList throws InvalidOperationException, and RemoveLast does the
		/// same.
		/// </summary>
		public void RemoveFirst()
		{
			using (_lock.ObtainWriteLock())
				_linkedList.RemoveFirst();
		}

		public void RemoveLast()
		{
			using (_lock.ObtainWriteLock())
				_linkedList.RemoveLast();
		}

		public T[] ToArray()
		{
			using (_lock.ObtainReadLock())
				return _linkedList.ToArray();
		}

		public void Dispose()
		{
			_lock.Dispose();
		}
	}
}
