/*
 * Exercises the library's concurrent collections, its disposal list and its threading helpers,
 * asserting the results each one must give. The tests share no state; each builds its own objects
 * and checks them at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WELTERIA.Core.Collection;
using WELTERIA.Core.Threading;
using Xunit;

namespace WELTERIA.Core.Tests
{
    public class ConcurrencyTests
    {
        /// <summary>
        /// Adds its name to the shared list when disposed, so a test can read the order of the
        /// Dispose calls.
        /// </summary>
        private class Disposable : IDisposable
        {
            private readonly List<string> _disposed;
            private readonly string _name;

            public Disposable(List<string> disposed, string name)
            {
                _disposed = disposed;
                _name = name;
            }

            public void Dispose() => _disposed.Add(_name);
        }

        [Fact]
        public void J13_ConcurrentCollections()
        {
            using var set = new ConcurrentHashSet<int>();
            // A thousand parallel adds of i % 100 leave the 100 values 0 to 99, so a repeat add of
            // 5 returns false. Replacing 5 and 6 keeps the count at 100, and removing 7 leaves 99.
            Parallel.For(0, 1000, i => set.Add(i % 100));
            Assert.Equal(100, set.Count);
            Assert.False(set.Add(5));
            Assert.True(set.ReplaceIfExist(5, 500));
            set.ReplaceOrAddNew(6, 600);
            Assert.True(set.Remove(7));
            Assert.True(set.Contains(500) && set.Contains(600) && !set.Contains(5) && !set.Contains(6) && !set.Contains(7));
            Assert.Equal(99, set.ToArray().Length);

            using var list = new ConcurrentLinkedList<string>();
            // The list goes [b], [a,b], [a,b,d], [a,b,c,d]; moving d first gives [d,a,b,c] and
            // moving a last gives [d,b,c,a].
            var b = list.AddLast("b");
            list.AddFirst("a");
            var d = list.AddAfter(b, "d");
            list.AddBefore(d, "c");
            list.MoveToFirst(d);
            list.MoveToLast(list.Find("a"));
            Assert.Equal(new[] { "d", "b", "c", "a" }, list.ToArray());
            // Dropping d and then c leaves [b,a].
            list.RemoveFirst();
            Assert.True(list.Remove("c"));
            Assert.Equal("b", list.First.Value);
            Assert.Equal("a", list.Last.Value);

            var disposed = new List<string>();
            var collection = new DisposableCollection();
            collection.Add(new Disposable(disposed, "first"));
            collection.Add(new Disposable(disposed, "second"));
            collection.Dispose();
            collection.Add(new Disposable(disposed, "late"));
            collection.Dispose();
            // Items are expected to be disposed in reverse order of adding, and the item added
            // after the first Dispose is not disposed by the second call.
            Assert.Equal(new[] { "second", "first" }, disposed);
        }

        [Fact]
        public void ReplaceRules()
        {
            using var set = new ConcurrentHashSet<string>();
            // The replacement factory must not run when the item is absent; here it would throw.
            Assert.False(set.ReplaceIfExist("absent", () => throw new InvalidOperationException()));
            set.ReplaceOrAddNew("absent", "added");
            Assert.Equal(new[] { "added" }, set.ToArray());
            set.ReplaceOrAddNew("added", () => set.Contains("added") ? "seen" : "unseen");
            // The expected "unseen" means the factory runs at a point where the set no longer
            // reports the old item.
            Assert.Equal(new[] { "unseen" }, set.ToArray());
        }

        [Fact]
        public async Task J14_ThreadingHelpers()
        {
            var processed = new List<int>();
            var threads = new HashSet<int>();
            var started = new ManualResetEventSlim();
            var processing = new SynchronousProcessing<int>(i =>
            {
                started.Set();
                Thread.Sleep(i == 0 ? 100 : 0);
                threads.Add(Environment.CurrentManagedThreadId);
                processed.Add(i);
            });
            processing.AddData(0);
            // Waiting for item 0 to start, while it sleeps 100 ms, makes the later items queue
            // behind work in progress.
            started.Wait();
            for (var i = 1; i < 5; i++)
                processing.AddData(i);
            processing.Dispose();
            // The asserts expect Dispose to return only after all five items are handled, in order
            // and on one thread.
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, processed);
            Assert.Single(threads);

            using var tasks = new RunningTaskList();
            var gate = new TaskCompletionSource<bool>();
            tasks.MonitorTaskAsync(gate.Task);
            Assert.Equal(new Task[] { gate.Task }, tasks.GetRunningTasks());
            // The wait must stay pending until the monitored gate task completes, and afterwards
            // the list is empty.
            var waiting = tasks.WaitAllTaskCompletedAsync();
            Assert.False(waiting.IsCompleted);
            gate.SetResult(true);
            await waiting;
            Assert.Empty(tasks.GetRunningTasks());
            // Faulted and cancelled tasks are expected to leave the list as well, without making
            // the wait throw.
            tasks.MonitorTaskAsync(Task.FromException(new InvalidOperationException()));
            tasks.MonitorTaskAsync(Task.FromCanceled(new CancellationToken(true)));
            await tasks.WaitAllTaskCompletedAsync();
            Assert.Empty(tasks.GetRunningTasks());

            using var cts = new CancellationTokenSource();
            var signal = cts.Token.WaitForCancelledSignalAsync();
            // Awaiting the token itself is expected to throw OperationCanceledException once the
            // token is cancelled, while WaitForCancelledSignalAsync just completes.
            var awaited = Task.Run(async () => await cts.Token);
            Assert.False(signal.IsCompleted);
            cts.Cancel();
            await signal;
            await Assert.ThrowsAsync<OperationCanceledException>(() => awaited);

            var rwLock = new ReaderWriterLockSlim();
            using (rwLock.ObtainReadLock())
                Assert.True(rwLock.IsReadLockHeld);
            var writeLock = rwLock.ObtainWriteLock();
            Assert.True(rwLock.IsWriteLockHeld);
            writeLock.Dispose();
            // Disposing the write lock a second time is expected not to throw and to leave no lock
            // held.
            writeLock.Dispose();
            Assert.False(rwLock.IsReadLockHeld || rwLock.IsWriteLockHeld);
        }
    }
}
