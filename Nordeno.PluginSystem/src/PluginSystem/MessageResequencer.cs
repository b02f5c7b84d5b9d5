/*
 * Reorders messages that arrive out of sequence and raises MessageArrived for them in comparer
 * order. AddMessage pushes into a concurrent queue, lazily starts one background dispatch task and
 * wakes it through an AutoResetEvent. The task drains the queue and delivers a message at once
 * when it starts the sequence or follows the last delivered one. It parks any other message in a
 * SortedSet until the gap closes. Finish lets the task drain the queue and stop, and Dispose
 * cancels it and releases the task and event.
 */
namespace Nordeno.PluginSystem
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;


	public sealed class MessageResequencer<T> : IDisposable where T : class
	{
		public MessageResequencer(IMessageResequencerComparer<T> comparer)
		{
			Comparer         = comparer;
		}

		public void Dispose()
		{
			// The Interlocked exchange lets only the first Dispose call do the cleanup; later
			// calls do nothing.
			if (Interlocked.CompareExchange(ref _disposed, 1, 0) == 0)
			{
				if (_dispatchingTaskSignal != null)
				{
					if (_dispatchingTask != null)
					{
						try
						{
							// Cancel waits on the task, which rethrows any dispatcher exception
							// wrapped in AggregateException; it is swallowed so disposal still
							// completes.
							Cancel();
						}
						catch (AggregateException)
						{
						}

						_dispatchingTask.Dispose();
						_dispatchingTask = null;
					}

					_dispatchingTaskSignal.Dispose();
					_dispatchingTaskSignal = null;
				}
			}
		}

		private void Cancel()
		{
			_cancelRequested = true;

			if (_dispatchingTask != null)
			{
				_dispatchingTaskSignal.Set();
				_dispatchingTask.Wait();
			}
		}

		/// <summary>
		/// Blocks until the dispatcher has emptied the queue and returned; a dispatcher exception
		/// surfaces here as AggregateException.
		/// </summary>
		public void Finish()
		{
			_finishRequested = true;

			if (_dispatchingTask != null)
			{
				_dispatchingTaskSignal.Set();
				_dispatchingTask.Wait();
			}
		}

		public void AddMessage(T message)
		{
			// The message is queued before the signal is set, so the woken dispatcher always finds
			// it.
			_unorderedMessages.Enqueue(message);

			if (_dispatchingTask == null)
			{
				var task = new Task(DispatchMessages);

				// When several callers race to create the dispatcher, only the one whose task wins
				// the exchange starts it. The others dispose their unstarted tasks.
				if (Interlocked.CompareExchange(ref _dispatchingTask, task, null) == null)
				{
					task.Start();
				}
				else
				{
					task.Dispose();
				}
			}

			_dispatchingTaskSignal.Set();
		}

		private void DispatchMessages()
		{
			var comparer = Comparer;
			// Holds messages that arrived ahead of their turn; the comparer orders them and
			// rejects equal ones as duplicates.
			var orderedMessages = new SortedSet<T>(comparer);

			T before = default(T);

			while (!_cancelRequested)
			{
				// The AutoResetEvent folds several Set calls into one wake-up. Nothing is lost,
				// because the inner loop drains the whole queue each time.
				_dispatchingTaskSignal.WaitOne();
				if (_cancelRequested)
				{
					return;
				}

				T message;

				while (_unorderedMessages.TryDequeue(out message) && !_cancelRequested)
				{
					if (before != null)
					{
						int difference = comparer.Compare(before, message);
						if (difference == 0)
						{
							throw new InvalidOperationException("Duplicate message arrived.");
						}

						// A positive difference means the message sorts before the last delivered
						// one. It is dropped when IgnoreOutdated is set and is an error otherwise.
						if (difference > 0)
						{
							if (IgnoreOutdated)
							{
								continue;
							}

							throw new InvalidOperationException("Outdated message arrived.");
						}

						if (comparer.IsFollower(before, message))
						{
							before = message;

							RaiseMessageArrived(message);
						}
						else
						{
							if (!orderedMessages.Add(message))
							{
								throw new InvalidOperationException("Duplicate message arrived.");
							}
						}
					}
					else
					{
						// Until the comparer's IsHeader accepts a message, nothing is delivered
						// and every message is buffered.
						if (comparer.IsHeader(message))
						{
							before = message;

							RaiseMessageArrived(message);
						}
						else
						{
							if (!orderedMessages.Add(message))
							{
								throw new InvalidOperationException("Duplicate message arrived.");
							}
						}
					}

					// After each delivery, buffered messages are released smallest first while
					// each one follows the last delivered. For example, if 3 and 4 are buffered,
					// delivering 2 also releases 3 and then 4.
					while (before != null && orderedMessages.Any())
					{
						message = orderedMessages.First();
						if (!comparer.IsFollower(before, message))
						{
							break;
						}

						orderedMessages.Remove(message);
						before = message;

						RaiseMessageArrived(message);
					}
				}

				// This check runs only after the queue has been drained, so Finish delivers
				// everything already queued before the task exits.
				if (_finishRequested)
				{
					return;
				}
			}
		}

		public IMessageResequencerComparer<T> Comparer { get; private set; }

		/// <summary>
		/// Handlers run on the dispatch task's thread, one message at a time.
		/// </summary>
		public event Action<T> MessageArrived;

		private void RaiseMessageArrived(T message)
		{
			var handler = MessageArrived;
			if (handler != null)
			{
				handler(message);
			}
		}

		private Task _dispatchingTask;
		private volatile bool _cancelRequested;
		private volatile bool _finishRequested;

		private readonly ConcurrentQueue<T> _unorderedMessages = new ConcurrentQueue<T>();
		private AutoResetEvent _dispatchingTaskSignal = new AutoResetEvent(false);

		private int _disposed;

		public bool IgnoreOutdated { get; set; }
	}
}
