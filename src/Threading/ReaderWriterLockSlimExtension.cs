/*
 * Wraps ReaderWriterLockSlim read and write locks in IDisposable objects, so a using block enters
 * the lock on creation and exits it on disposal. The lock is entered in the constructor. If
 * entering blocks or throws, no locker object exists to dispose.
 */
using System;
using System.Threading;

namespace WELTERIA.Core.Threading
{
    public static class ReaderWriterLockSlimExtension
    {
        public static IDisposable ObtainReadLock(this ReaderWriterLockSlim lockSlim)
        {
            return new ReadLocker(lockSlim);
        }

        public static IDisposable ObtainWriteLock(this ReaderWriterLockSlim lockSlim)
        {
            return new WriteLocker(lockSlim);
        }

        private class ReadLocker : IDisposable
        {
            public ReadLocker(ReaderWriterLockSlim lockSlim)
            {
                lockSlim.EnterReadLock();
                _lockSlim = lockSlim;
            }

            /// <summary>
            /// Exits only if the current thread holds the read lock, so it must run on the thread
            /// that entered. Clearing the field makes any further Dispose call do nothing.
            /// </summary>
            public void Dispose()
            {
                if (_lockSlim != null)
                {
                    if (_lockSlim.IsReadLockHeld)
                    {
                        _lockSlim.ExitReadLock();
                    }

                    _lockSlim = null;
                }
            }

            private ReaderWriterLockSlim _lockSlim;
        }

        private class WriteLocker : IDisposable
        {
            public WriteLocker(ReaderWriterLockSlim lockSlim)
            {
                lockSlim.EnterWriteLock();
                _lockSlim = lockSlim;
            }

            /// <summary>
            /// Same rule for the write lock: IsWriteLockHeld checks the current thread, and a
            /// second Dispose does nothing.
            /// </summary>
            public void Dispose()
            {
                if (_lockSlim != null)
                {
                    if (_lockSlim.IsWriteLockHeld)
                    {
                        _lockSlim.ExitWriteLock();
                    }

                    _lockSlim = null;
                }
            }

            private ReaderWriterLockSlim _lockSlim;
        }
    }
}
