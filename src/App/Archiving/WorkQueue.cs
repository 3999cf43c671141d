/*
 * Runs worker threads that take items in arrival order from a shared blocking queue and pass each
 * one to a processor delegate that can be replaced, raising enqueued, started and completed events
 * around the work. Enqueue feeds the queue. Each worker from StartWorkers gets its own
 * cancellation token source and blocks on the queue until an item arrives, adding is completed
 * with the queue empty, or its token is cancelled. An in-flight list, locked on itself, and an
 * interlocked counter show the work under way. Once IsStopping is set, workers drop the items they
 * take without raising events.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;

namespace App.Archiving {
	internal class WorkQueue<T> : IDisposable {
		/// <summary>
		/// Threads and token sources are added in the same order, one source per started thread.
		/// </summary>
		List<Thread> threads;
		List<CancellationTokenSource> tokenSources;
		BlockingCollection<T> workList;
		EventHandler<ItemEventArgs> itemEnqueued;
		EventHandler<ItemEventArgs> itemStarted;
		EventHandler<ItemEventArgs> itemCompleted;

		/// <summary>
		/// Only CancelWorkers and DrainQueue set this, always to true, and nothing here clears it,
		/// so after either call workers discard every item they take.
		/// </summary>
		internal bool IsStopping;

		/// <summary>
		/// Counts items between their started and completed events, including items handled while
		/// no processor is set.
		/// </summary>
		long processingCount;
		List<T> processingList;
		/// <summary>
		/// Guards only the processor delegate; the in-flight list is locked on itself.
		/// </summary>
		object processingLock;
		Action<T> consume;

		#region EventHandlers
		/// <summary>
		/// Adds a handler without a lock: the combined delegate is stored only if the field still
		/// holds the value it was built from, otherwise the loop rebuilds from the newer value.
		/// </summary>
		internal void AddItemEnqueued(EventHandler<ItemEventArgs> value) {
			EventHandler<ItemEventArgs> handler_ = itemEnqueued;
			EventHandler<ItemEventArgs> assumed_;
			do {
				assumed_ = handler_;
				EventHandler<ItemEventArgs> willBe_ = (EventHandler<ItemEventArgs>)Delegate.Combine(assumed_, value);
				handler_ = System.Threading.Interlocked.CompareExchange(ref itemEnqueued, willBe_, assumed_);
			} while (handler_ != assumed_);
		}
		internal void RemoveItemEnqueued(EventHandler<ItemEventArgs> value) {
			EventHandler<ItemEventArgs> handler_ = itemEnqueued;
			EventHandler<ItemEventArgs> assumed_;
			do {
				assumed_ = handler_;
				EventHandler<ItemEventArgs> wontBe_ = (EventHandler<ItemEventArgs>)Delegate.Remove(assumed_, value);
				handler_ = System.Threading.Interlocked.CompareExchange(ref itemEnqueued, wontBe_, assumed_);
			} while (handler_ != assumed_);
		}
		/// <summary>
		/// The field is copied to a local so that a handler removed on another thread between the
		/// null check and the call cannot cause a null invocation; started and completed handlers
		/// run on a worker thread.
		/// </summary>
		void OnItemEnqueued(ItemEventArgs e) {
			EventHandler<ItemEventArgs> handler_ = itemEnqueued;
			if (handler_ != null)
				handler_(this, e);
		}
		void OnItemEnqueued(Object t) {
			OnItemEnqueued(new ItemEventArgs(t));
		}

		internal void AddItemStarted(EventHandler<ItemEventArgs> value) {
			EventHandler<ItemEventArgs> handler_ = itemStarted;
			EventHandler<ItemEventArgs> assumed_;
			do {
				assumed_ = handler_;
				EventHandler<ItemEventArgs> willBe_ = (EventHandler<ItemEventArgs>)Delegate.Combine(assumed_, value);
				handler_ = System.Threading.Interlocked.CompareExchange(ref itemStarted, willBe_, assumed_);
			} while (handler_ != assumed_);
		}
		internal void RemoveItemStarted(EventHandler<ItemEventArgs> value) {
			EventHandler<ItemEventArgs> handler_ = itemStarted;
			EventHandler<ItemEventArgs> assumed_;
			do {
				assumed_ = handler_;
				EventHandler<ItemEventArgs> wontBe_ = (EventHandler<ItemEventArgs>)Delegate.Remove(assumed_, value);
				handler_ = System.Threading.Interlocked.CompareExchange(ref itemStarted, wontBe_, assumed_);
			} while (handler_ != assumed_);
		}
		void OnItemStarted(ItemEventArgs e) {
			EventHandler<ItemEventArgs> handler_ = itemStarted;
			if (handler_ != null)
				handler_(this, e);
		}
		void OnItemStarted(Object t) {
			OnItemStarted(new ItemEventArgs(t));
		}

		internal void AddItemCompleted(EventHandler<ItemEventArgs> value) {
			EventHandler<ItemEventArgs> handler_ = itemCompleted;
			EventHandler<ItemEventArgs> assumed_;
			do {
				assumed_ = handler_;
				EventHandler<ItemEventArgs> willBe_ = (EventHandler<ItemEventArgs>)Delegate.Combine(assumed_, value);
				handler_ = System.Threading.Interlocked.CompareExchange(ref itemCompleted, willBe_, assumed_);
			} while (handler_ != assumed_);
		}
		internal void RemoveItemCompleted(EventHandler<ItemEventArgs> value) {
			EventHandler<ItemEventArgs> handler_ = itemCompleted;
			EventHandler<ItemEventArgs> assumed_;
			do {
				assumed_ = handler_;
				EventHandler<ItemEventArgs> wontBe_ = (EventHandler<ItemEventArgs>)Delegate.Remove(assumed_, value);
				handler_ = System.Threading.Interlocked.CompareExchange(ref itemCompleted, wontBe_, assumed_);
			} while (handler_ != assumed_);
		}
		void OnItemCompleted(ItemEventArgs e) {
			EventHandler<ItemEventArgs> handler_ = itemCompleted;
			if (handler_ != null)
				handler_(this, e);
		}
		void OnItemCompleted(Object t) {
			OnItemCompleted(new ItemEventArgs(t));
		}
		#endregion

		#region Accessors
		internal long ActiveCount {
			get {
				return processingCount;
			}
		}
		internal int PendingCount {
			get {
				return workList.Count;
			}
		}
		/// <summary>
		/// Returns the counter value from before the reset, then empties the list and zeroes the
		/// counter together under the list lock.
		/// </summary>
		internal long ClearInFlight() {
			lock (processingList) {
				long r = processingCount;
				processingList.Clear();
				System.Threading.Interlocked.Exchange(ref processingCount, 0);
				return r;
			}
		}
		/// <summary>
		/// Copies under the lock so the caller can enumerate while workers add and remove items.
		/// </summary>
		internal List<T> GetInFlightItems() {
			List<T> list = new List<T>();
			lock (processingList) {
				foreach (T t in processingList)
					list.Add(t);
			}
			return list;
		}
		#endregion

		/// <summary>
		/// Thread body; state is this worker's own token source from StartWorkers.
		/// </summary>
		void consumer(object state) {
			CancellationTokenSource tokenSource = (CancellationTokenSource)state;
			
			try {
				// Blocks until an item arrives; ends normally once CompleteAdding has run and the
				// queue is empty, and throws OperationCanceledException when the token is
				// cancelled.
				foreach (T t in workList.GetConsumingEnumerable(tokenSource.Token)) {
					if (!IsStopping) {
						System.Threading.Interlocked.Increment(ref processingCount);
						// An exception from a started or completed handler falls outside the inner
						// try, so the outer catch ends this worker.
						OnItemStarted(t);

						// The processor is read once per item, so SetProcessor affects the next
						// item each worker takes; with no processor the item still gets both
						// events but never enters the in-flight list.
						Action<T> processor = GetProcessor();
						if (processor != null) {
							lock (processingList)
								processingList.Add(t);
							// An item whose processor throws still ends as completed, and the thread
							// goes on with the next item.
							try {
								processor(t);
							}
							catch (Exception) {
							}
							lock(processingList)
								processingList.Remove(t);
						}

						System.Threading.Interlocked.Decrement(ref processingCount);
						OnItemCompleted(t);
					}
				}
                if (tokenSource != null)
				    tokenSource.Dispose();
			}
			catch (ObjectDisposedException) {
			}
			catch (OperationCanceledException) {
				if (tokenSource != null)
					tokenSource.Dispose();
			}
			catch (Exception) {
			}
		}

		internal Action<T> GetProcessor() {
			lock (processingLock) {
				return consume;
			}
		}
		internal void SetProcessor(Action<T> value) {
			lock (processingLock) {
				consume = value;
			}
		}

		/// <summary>
		/// After CompleteAdding, Add throws InvalidOperationException and no event is raised.
		/// </summary>
		internal void Enqueue(T t) {
			if (workList != null) {
				workList.Add(t);
				OnItemEnqueued(t);
			}
		}
		internal void CompleteAdding() {
			if (workList != null)
				workList.CompleteAdding();
		}

		/// <summary>
		/// Creates N threads, none when N is zero or negative, then starts each thread in the list
		/// with a fresh token source as its state.
		/// </summary>
		internal void StartWorkers(int N) {
			while (N-- > 0)
				threads.Add(new Thread(consumer));

			foreach (Thread thread in threads) {
				CancellationTokenSource s = new CancellationTokenSource();
				tokenSources.Add(s);

				thread.Start(s);
			}
		}

		internal void AbortWorkers() {
			foreach (Thread thread in threads) {
				thread.Abort();
			}
		}

		/// <summary>
		/// IsStopping is set first so that an item a worker takes before it sees the cancellation
		/// is dropped; Cancel makes a worker blocked on the queue throw OperationCanceledException.
		/// </summary>
		internal void CancelWorkers() {
			IsStopping = true;

			// A worker that ended its loop normally has disposed of its token source already.
			foreach (CancellationTokenSource cts in tokenSources)
				try {
					cts.Cancel();
				}
				catch (ObjectDisposedException) {
				}
		}

		/// <summary>
		/// Polls TryTake with a 10 ms timeout until the count reaches zero and discards what it
		/// removes; workers taking items meanwhile drop them, because IsStopping is already set.
		/// </summary>
		internal void DrainQueue() {
			IsStopping = true;
			while (workList.Count > 0) {
				T t;
				workList.TryTake(out t, 10);
			}
		}

		/// <summary>
		/// Only marks adding complete, which lets each worker finish the remaining items and leave
		/// its loop; threads are not stopped and the collection is not disposed.
		/// </summary>
		protected void ReleaseResources(bool disposing) {
			if (disposing && workList != null) {
				if (!workList.IsAddingCompleted)
					workList.CompleteAdding();
			}
		}
		#region Dispose
		public void Dispose() {
			ReleaseResources(true);
		}
		#endregion
		public WorkQueue() {
			threads = new List<Thread>();
			tokenSources = new List<CancellationTokenSource>();
			workList = new BlockingCollection<T>();
			processingList = new List<T>();
			processingLock = new Object();
		}
	}

	/// <summary>
	/// Holds the item as object, so value-type items are boxed.
	/// </summary>
	internal class ItemEventArgs : EventArgs {
		private readonly object value;

		internal ItemEventArgs(object t) {
			this.value = t;
		}

		internal object Item {
			get {
				return value;
			}
		}
	}
}
