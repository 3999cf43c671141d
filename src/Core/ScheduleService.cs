using System;
using System.Threading;
using App.Archiving;

namespace Core
{
	/// <summary>
	///     Created to allow external threads to connect to operation completed event in jobs thread 
	/// </summary>
	internal static partial class ScheduleService
	{
		/// <summary>
		///     jobs queue processed by the worker threads
		/// </summary>
		static WorkQueue<SnapGroup> queue;

		static void RunSnap(SnapGroup group)
		{
			// Exceptions from a snapshot are swallowed so one failing group does not stop the
			// worker thread.
			try
			{
				group.TakeSnapshot();
			}
			catch(Exception)
			{
			}
			// The scheduler marks the group's run (CacheManager.CollectDueItems); a later Update is
			// the user's own.
			group.IsManual = false;
		}

		/// <summary>
		///     set when a restart was refused because operations were still running or waiting in queue 
		/// </summary>
		internal static bool RestartPending;

		internal static long ActiveCount => queue.ActiveCount;
		internal static long TotalCount => ActiveCount + queue.PendingCount;

		/// <summary>
		///     Creates the jobs queue and starts its worker threads, which process the operations
		///     added to it 
		/// </summary>
		internal static void Initialize()
		{
			queue = new WorkQueue<SnapGroup>();

			// Processor and handlers are attached before the workers start, so the first item
			// already raises both events.
			queue.SetProcessor(RunSnap);
			queue.AddItemStarted(OnItemStarted);
			queue.AddItemCompleted(OnItemCompleted);
			queue.StartWorkers(CacheManager.Settings.MaxConcurrentSnaps);
		}

		internal static void Recover()
		{
			// Rebuilds the queue only when in-flight items were cleared; with none, the running
			// workers are kept.
			if(queue.ClearInFlight() > 0)
			{
				ShutdownQueue(true);
				Initialize();
			}
		}

		internal static bool TryRestart()
		{
			bool restarted = false;

			// Restarts only when nothing is running and nothing waits in the queue; otherwise the
			// request is refused and recorded.
			if(TotalCount == 0)
			{
				ShutdownQueue(false);
				Initialize();
				restarted = true;
			}

			// Set on every call, so a successful restart clears a flag left by an earlier refused
			// one.
			RestartPending = !restarted;
			return restarted;
		}

		static void WaitForActiveJobs(int maxSeconds = 30)
		{
			int elapsed = 0;

			// Polls once a second and gives up after maxSeconds, e.g. 30 polls for the default,
			// even if jobs are still active.
			while(queue.ActiveCount > 0)
			{
				++elapsed;
				if(elapsed > maxSeconds)
					break;
				
				Thread.Sleep(1000);
			}
		}

		/// <summary>
		///     Pass a single operation object, which will be processed when set to the worker thread 
		/// </summary>
		internal static void Enqueue(SnapGroup group)
		{
			// Resets the state left by any earlier run, since the same group can be queued again.
			group.IsCancelled = false;
			group.Stats = new ScanStatistics();
			group.SnapStartTime = DateTime.MinValue;
			group.SnapCompleted = false;
			group.IsRunning = true;
			queue.Enqueue(group);
		}

		static event EventHandler<SnapEventArgs> snapStarted;

		internal static event EventHandler<SnapEventArgs> SnapStarted
		{
			add
			{
				// Lock-free add: retries the compare-exchange until no other thread replaced the
				// delegate between the read and the swap, so concurrent subscriptions are never
				// lost.
				EventHandler<SnapEventArgs> current = snapStarted, previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref snapStarted, (EventHandler<SnapEventArgs>)Delegate.Combine(previous, value), current);
				}
				while((object)current != (object)previous);
			}
			remove
			{
				// Same retry loop as add; Delegate.Remove returns null once the last handler is
				// gone, leaving the event unraised.
				EventHandler<SnapEventArgs> current = snapStarted, previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref snapStarted, (EventHandler<SnapEventArgs>)Delegate.Remove(previous, value), current);
				}
				while((object)current != (object)previous);
			}
		}

		static void OnSnapStarted(SnapEventArgs args) => snapStarted?.Invoke(null, args);
		static void RaiseSnapStarted(SnapGroup group) => OnSnapStarted(new SnapEventArgs(group));

		static void OnItemStarted(object sender, ItemEventArgs args)
		{
			// The group is null if the item is not a SnapGroup.
			RaiseSnapStarted(args.Item as SnapGroup);
		}

		static event EventHandler<SnapEventArgs> snapCompleted;

		internal static event EventHandler<SnapEventArgs> SnapCompleted
		{
			add
			{
				EventHandler<SnapEventArgs> current = snapCompleted, previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref snapCompleted, (EventHandler<SnapEventArgs>)Delegate.Combine(previous, value), current);
				}
				while((object)current != (object)previous);
			}
			remove
			{
				EventHandler<SnapEventArgs> current = snapCompleted, previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref snapCompleted, (EventHandler<SnapEventArgs>)Delegate.Remove(previous, value), current);
				}
				while((object)current != (object)previous);
			}
		}

		static void OnSnapCompleted(SnapEventArgs args) => snapCompleted?.Invoke(null, args);
		static void RaiseSnapCompleted(SnapGroup group) => OnSnapCompleted(new SnapEventArgs(group));

		static void OnItemCompleted(object sender, ItemEventArgs args)
		{
			RaiseSnapCompleted(args.Item as SnapGroup);
		}
	}

	internal class SnapEventArgs : EventArgs
	{
		readonly SnapGroup group;
		internal SnapEventArgs(SnapGroup group) => this.group = group;
		internal SnapGroup Group => group;
	}
}
