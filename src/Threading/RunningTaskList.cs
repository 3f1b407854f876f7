using System;
using System.Threading.Tasks;
using WELTERIA.Core.Collection;

namespace WELTERIA.Core.Threading
{
    public class RunningTaskList : IDisposable
    {
        public Task[] GetRunningTasks()
        {
            return _taskList.ToArray();
        }

        /// <summary>
        /// This is async void, so callers cannot await it. A task is removed once it ends, also when
        /// it faults or is cancelled; its exception stays with the task.
        /// </summary>
        public async void MonitorTaskAsync(Task task)
        {
            try
            {
                _taskList.Add(task);
                await Task.WhenAny(task);
                _taskList.Remove(task);
            }
            catch
            { }
        }

        public async Task WaitAllTaskCompletedAsync()
        {
            var tasks = this.GetRunningTasks();
            // Loops because tasks added during the wait are picked up by the next snapshot.
            while (tasks.Length > 0)
            {
                await Task.WhenAll(tasks);
                tasks = this.GetRunningTasks();
            }
        }

        public void Dispose()
        {
            _taskList.Dispose();
        }

        private readonly ConcurrentHashSet<Task> _taskList = new ConcurrentHashSet<Task>();
    }
}
