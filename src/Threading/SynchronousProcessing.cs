using System;
using System.Collections.Generic;
using System.Threading;

namespace WELTERIA.Core.Threading
{
    public class SynchronousProcessing<T> : IDisposable
    {
        private readonly object _lock = new object();

        private readonly Action<T> _dataProcessingMethod;

        private readonly ManualResetEventSlim _manualResetEvent = new ManualResetEventSlim(false);

        private List<T> _dataList = new List<T>();

        private Thread _thread;

        public SynchronousProcessing(Action<T> dataProcessingMethod)
        {
            _dataProcessingMethod = dataProcessingMethod;
            _thread = new Thread(Run);
            _thread.Start();
        }

        public void Dispose()
        {
            var thread = _thread;
            if (thread != null)
            {
                // Cleared under the lock, so the worker never resets the event after this.
                lock (_lock)
                {
                    _thread = null;
                }
                // Wakes the worker so it sees the cleared thread.
                _manualResetEvent.Set();
                thread.Join(1000);
            }
        }

        public void AddData(T data)
        {
            lock (_lock)
            {
                _dataList.Add(data);
            }

            _manualResetEvent.Set();
        }

        private void Run()
        {
            var running = true;
            while (running)
            {
                _manualResetEvent.Wait();

                List<T> dataList;
                lock (_lock)
                {
                    // Swapping lists lets items be processed outside the lock, so AddData callers
                    // never wait on processing.
                    dataList = _dataList;
                    _dataList = new List<T>();
                    // Resetting inside the lock, right after the swap, means any item added later
                    // is followed by a new Set, so it is never left waiting. Once disposal has
                    // cleared the thread, the event stays set, and this pass, which holds every
                    // item added before Dispose, is the last.
                    running = _thread != null;
                    if (running)
                    {
                        _manualResetEvent.Reset();
                    }
                }

                foreach (var data in dataList)
                {
                    _dataProcessingMethod(data);
                }
            }
        }
    }
}
