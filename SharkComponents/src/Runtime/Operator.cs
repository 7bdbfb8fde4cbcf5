/*
 * Queue adds each task and its due time to a shared list under its lock and may start a worker,
 * then pulses every waiting worker. Each worker loops forever: it scans for the earliest entry,
 * takes it once due, and otherwise waits on the list's monitor until then or until the next pulse.
 * Worker threads never end, so the thread count only grows.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Shark.Runtime
{
    /// <summary>
    /// Runs queued tasks once their time (UTC) has come, on at most MaxNumberOfThreads background
    /// threads, earliest first.
    /// </summary>
    public class Operator
    {
        public int MaxNumberOfThreads { get; set; } = Environment.ProcessorCount;

        private readonly List<KeyValuePair<DateTime, KeyValuePair<Task, object>>> _Queue = new List<KeyValuePair<DateTime, KeyValuePair<Task, object>>>();
        private int _Threads = 0;
        private int _Idle = 0;

        public void Queue(Task task, object state, DateTime time)
        {
            if (task == null)
                throw new ArgumentNullException(nameof(task));
            // Unspecified times are kept unconverted and compared as if they were UTC.
            if (time.Kind == DateTimeKind.Local)
                time = time.ToUniversalTime();

            lock (_Queue)
            {
                _Queue.Add(new KeyValuePair<DateTime, KeyValuePair<Task, object>>(time, new KeyValuePair<Task, object>(task, state)));
                // A new thread is started only when none is waiting and the limit allows it.
                if (_Idle == 0 && _Threads < MaxNumberOfThreads)
                {
                    _Threads++;
                    new Thread(_Work) { IsBackground = true }.Start();
                }
                Monitor.PulseAll(_Queue);
            }
        }

        private void _Work()
        {
            while (true)
            {
                KeyValuePair<Task, object> item;
                lock (_Queue)
                {
                    while (true)
                    {
                        // Only a strictly earlier time replaces the pick, so among equal times the
                        // entry queued first runs first.
                        int next = -1;
                        for (int i = 0; i < _Queue.Count; i++)
                            if (next < 0 || _Queue[i].Key < _Queue[next].Key)
                                next = i;

                        TimeSpan wait = next < 0 ? Timeout.InfiniteTimeSpan : _Queue[next].Key - DateTime.UtcNow;
                        if (next >= 0 && wait <= TimeSpan.Zero)
                        {
                            item = _Queue[next].Value;
                            _Queue.RemoveAt(next);
                            break;
                        }

                        // Queue reads this count to let a waiting worker take the new task instead
                        // of starting another thread.
                        _Idle++;
                        // Ceiling keeps a wait of, say, 0.4 ms from becoming 0, which would return
                        // at once; waits too long for an int have no timeout.
                        Monitor.Wait(_Queue, next < 0 || wait.TotalMilliseconds > int.MaxValue ? Timeout.Infinite : (int)Math.Ceiling(wait.TotalMilliseconds));
                        _Idle--;
                    }
                }
                // The task runs outside the lock so other workers can take tasks meanwhile.
                Parallel._Run(item.Key, item.Value);
            }
        }
    }
}
