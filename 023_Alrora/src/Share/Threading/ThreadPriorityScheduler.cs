using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Alrora.Share.Threading
{
    /// <summary>
    /// Runs tasks on a fixed set of background threads of the given priority.
    /// </summary>
    public sealed class ThreadPriorityScheduler : TaskScheduler, IDisposable
    {
        private readonly BlockingCollection<Task> m_Tasks = new BlockingCollection<Task>();
        private readonly List<Thread> m_Threads;

        public ThreadPriorityScheduler(ThreadPriority priority, int maximumConcurrencyLevel)
        {
            m_Threads = Enumerable.Range(0, maximumConcurrencyLevel).Select(i =>
            {
                var thread = new Thread(Run) { IsBackground = true, Priority = priority, Name = "ThreadPriorityScheduler " + i };
                thread.Start();
                return thread;
            }).ToList();
        }

        public override int MaximumConcurrencyLevel => m_Threads.Count;

        public void Dispose()
        {
            m_Tasks.CompleteAdding();
        }

        protected override void QueueTask(Task task)
        {
            m_Tasks.Add(task);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return m_Threads.Contains(Thread.CurrentThread) && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return m_Tasks.ToArray();
        }

        private void Run()
        {
            foreach (var task in m_Tasks.GetConsumingEnumerable())
                TryExecuteTask(task);
        }
    }
}
