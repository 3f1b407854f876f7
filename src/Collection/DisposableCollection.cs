/*
 * Keeps disposables on a stack and disposes them last-added first. Dispose sets the field to null
 * before popping, so a second Dispose finds nothing and any later Add drops its item without
 * disposing it.
 */
using System;
using System.Collections.Concurrent;

namespace WELTERIA.Core.Collection
{
	public class DisposableCollection : IDisposable
	{
		private ConcurrentStack<IDisposable> _disposables = new ConcurrentStack<IDisposable>();

		public void Dispose()
		{
			var disposables = _disposables;
			_disposables = null;
			if (disposables != null)
				while (disposables.TryPop(out var disposable))
					disposable.Dispose();
		}

		public void Add(IDisposable disposable)
		{
			_disposables?.Push(disposable);
		}
	}
}
