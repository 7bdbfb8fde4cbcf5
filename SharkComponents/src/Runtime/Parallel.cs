using System;
using System.Threading;

namespace Shark.Runtime
{
    /// <summary>
    /// Runs tasks on background threads; an exception ends only that run.
    /// </summary>
    public static class Parallel
    {
        /// <summary>
        /// Runs the task on its own background thread; with repeat it runs again after
        /// Workers.TaskSleepInterval, for the life of the process.
        /// </summary>
        public static void Start(Task task, object state, bool repeat)
        {
            if (task == null)
                throw new ArgumentNullException(nameof(task));

            var thread = new Thread(() =>
            {
                do
                {
                    _Run(task, state);
                    if (repeat)
                        Thread.Sleep(Workers.TaskSleepInterval);
                }
                while (repeat);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Runs the action once on the thread pool.
        /// </summary>
        public static void Queue(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            ThreadPool.QueueUserWorkItem(_ => _Run(i => action(), null));
        }

        internal static void _Run(Task task, object state)
        {
            try
            {
                task(state);
            }
            catch (Exception)
            {
            }
        }
    }
}
