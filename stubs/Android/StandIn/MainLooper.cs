// Stand-in for Android's main looper (android.os.Looper.getMainLooper and its Handler): the one UI
// thread, its SynchronizationContext and a TaskScheduler bound to it. Internal to the stand-in.

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Android.StandIn
{
    /// <summary>The UI thread, running what is posted one item at a time. The device is idle when
    /// nothing is queued or running, no async-void operation is outstanding, no task that a UI task
    /// returned is still running, and nothing has happened for a quiet period.</summary>
    internal static class MainLooper
    {
        private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        private static readonly List<Task> Tracked = new List<Task>();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static readonly UiSynchronizationContext Context = new UiSynchronizationContext();
        private static readonly UiTaskScheduler Scheduler = new UiTaskScheduler();
        private static readonly Thread Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        private static int busy;
        private static long lastActivity;

        static MainLooper() => Thread.Start();

        internal static bool IsUiThread => Thread.CurrentThread == Thread;

        /// <summary>Queues a raw work item (what Handler.post does).</summary>
        internal static void Enqueue(Action action)
        {
            Busy(1);
            Queue.Add(action);
        }

        /// <summary>Queues stand-in work as a task on the UI scheduler (so TaskScheduler.Current is the UI
        /// one inside it); what it throws is recorded as a UI-thread exception.</summary>
        internal static Task Post(Action action) => Task.Factory.StartNew(() => Guard(action), CancellationToken.None, TaskCreationOptions.DenyChildAttach, Scheduler);

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Phone.RecordException(e);
            }
        }

        /// <summary>Counts work (queued items and async-void operations) starting (+1) or ending (-1).</summary>
        internal static void Busy(int change)
        {
            Interlocked.Add(ref busy, change);
            Interlocked.Exchange(ref lastActivity, Clock.Elapsed.Ticks);
        }

        /// <summary>Keeps watching the task a UI task returned (a ContinueWith(async ...) gives one), so the
        /// device is not idle until it ends.</summary>
        internal static void TrackResult(Task task)
        {
            if (task.Status == TaskStatus.RanToCompletion && task.GetType().GetProperty("Result")?.GetValue(task) is Task inner && !inner.IsCompleted)
            {
                lock (Tracked)
                {
                    Tracked.Add(inner);
                }
                inner.ContinueWith(t => Busy(0), TaskContinuationOptions.ExecuteSynchronously);
            }
        }

        /// <summary>Waits until the device is idle; false on timeout.</summary>
        internal static bool WaitIdle(TimeSpan quiet, TimeSpan timeout)
        {
            var start = Clock.Elapsed;
            while (Clock.Elapsed - start <= timeout)
            {
                lock (Tracked)
                {
                    Tracked.RemoveAll(t => t.IsCompleted);
                    if (Volatile.Read(ref busy) <= 0 && Tracked.Count == 0 && Clock.Elapsed.Ticks - Interlocked.Read(ref lastActivity) >= quiet.Ticks)
                    {
                        return true;
                    }
                }
                Thread.Sleep(10);
            }
            return false;
        }

        private static void Loop()
        {
            foreach (var item in Queue.GetConsumingEnumerable())
            {
                SynchronizationContext.SetSynchronizationContext(Context);
                Guard(item);
                Busy(-1);
            }
        }

        /// <summary>Posts go to the UI queue; async-void operations count as work.</summary>
        private sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));
            public override void OperationStarted() => Busy(1);
            public override void OperationCompleted() => Busy(-1);
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Runs tasks on the UI thread, inline only there.</summary>
        private sealed class UiTaskScheduler : TaskScheduler
        {
            public override int MaximumConcurrencyLevel => 1;
            protected override void QueueTask(Task task) => Enqueue(() => Run(task));
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => IsUiThread && Run(task);
            protected override IEnumerable<Task> GetScheduledTasks() => Array.Empty<Task>();

            private bool Run(Task task)
            {
                var ran = TryExecuteTask(task);
                TrackResult(task);
                return ran;
            }
        }
    }
}
