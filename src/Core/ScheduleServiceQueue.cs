using System;
using System.Threading;
using App.Archiving;

namespace Core
{
    internal static partial class ScheduleService
    {
        /// <summary>
        ///     Period of the schedule check. CacheManager.CollectDueItems looks only two minutes back, so
        ///     this must stay well below that, or due runs are skipped.
        /// </summary>
        const int RefreshPeriod = 30000;

        static Timer refreshTimer;

        /// <summary>
        ///     Starts the jobs queue and the timer that starts the scheduled snapshots when they come due
        /// </summary>
        internal static void Start()
        {
            Initialize();
            refreshTimer = new Timer(OnRefreshTimer, null, RefreshPeriod, RefreshPeriod);
        }

        static void OnRefreshTimer(object state)
        {
            if (!CacheManager.ShuttingDown)
            {
                CacheManager.UpdateNextDueTime();
                CacheManager.UpdateWakeTimer(DateTime.Now);
            }
        }

        /// <summary>
        ///     Stops the timer and the jobs queue, so that no worker thread keeps the process alive.
        ///     Shutdown also runs after a start-up that failed before Start, so either may not exist.
        /// </summary>
        internal static void Shutdown(bool immediate)
        {
            if (refreshTimer != null)
                refreshTimer.Dispose();
            if (queue != null)
                ShutdownQueue(immediate);
        }

        /// <summary>
        ///     Ends the worker threads. Waiting items are not started any more; a normal stop first lets
        ///     the running snapshots finish (for at most 30 s), an immediate stop aborts them.
        /// </summary>
        internal static void ShutdownQueue(bool immediate)
        {
            queue.IsStopping = true;
            if (!immediate)
                WaitForActiveJobs();
            queue.CancelWorkers();
            if (immediate)
                queue.AbortWorkers();
            queue.Dispose();
        }
    }
}
