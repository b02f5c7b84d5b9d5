namespace Nordeno.PluginSystem
{
	using System;
	using System.Collections;
	using System.Collections.Concurrent;
	using System.Reflection;
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Xml;


	/// <summary>
	/// Under Mono, a service's callback proxy sends its request on the session channel and then reads
	/// the reply from it while the dispatcher reads from it too, which takes the reply as a request
	/// and fails, or reads nothing while an operation runs (Mono runs the requests of a session one
	/// after another). This layer of the service side keeps one
	/// reader of the session: a reply to a callback that the service sent is handed to the thread that
	/// sent it, and the dispatcher gets the rest.
	/// </summary>
	internal sealed class MonoCallbackReplies : BindingElement
	{
		public override BindingElement Clone()
		{
			return new MonoCallbackReplies();
		}

		public override T GetProperty<T>(BindingContext context)
		{
			return context.GetInnerProperty<T>();
		}

		public override bool CanBuildChannelListener<TChannel>(BindingContext context)
		{
			return typeof(TChannel) == typeof(IDuplexSessionChannel) && context.CanBuildInnerChannelListener<TChannel>();
		}

		public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
		{
			return (IChannelListener<TChannel>)(object)new Listener(context.BuildInnerChannelListener<IDuplexSessionChannel>());
		}

		/// <summary>
		/// Mono makes a service channel for each request, which is also the callback channel that a
		/// service keeps for its caller, and closes none of them: each is aborted when its session
		/// ends, so that the service hears of it.
		/// </summary>
		public static void EndWithSession(IContextChannel requestChannel)
		{
			var session = requestChannel.GetProperty<Channel>();
			if (session != null)
			{
				session.Closed += delegate { requestChannel.Abort(); };
			}
		}

		private sealed class Listener : ChannelListenerBase<IDuplexSessionChannel>
		{
			private static readonly TimeSpan AcceptInterval = TimeSpan.FromMilliseconds(200);

			private readonly IChannelListener<IDuplexSessionChannel> _inner;
			private readonly Func<TimeSpan, IDuplexSessionChannel> _accept;
			private readonly IList _accepted;

			/// <summary>
			/// Mono's TCP listener keeps each channel that it hands out in a list and, before it
			/// hands out the next one, compares that connection's peer with theirs. A channel whose
			/// peer has gone has already closed its socket, so the comparison throws and the new
			/// connection is lost: the channels are taken out of that list as they are handed out.
			/// </summary>
			public Listener(IChannelListener<IDuplexSessionChannel> inner)
			{
				_inner = inner;
				_accept = OnAcceptChannel;
				object listener = inner;
				FieldInfo innerListener;
				while ((innerListener = listener.GetType().GetField("inner_listener", BindingFlags.Instance | BindingFlags.NonPublic)) != null)
				{
					listener = innerListener.GetValue(listener);
				}

				_accepted = (IList)listener.GetType().GetField("accepted_channels", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(listener);
			}

			public override Uri Uri { get { return _inner.Uri; } }
			protected override void OnClose(TimeSpan timeout) { _inner.Close(timeout); }
			protected override void OnAbort() { _inner.Abort(); }

			/// <summary>
			/// Mono's TCP listener lets the socket's error escape when another process holds the
			/// port; WCF raises <see cref="AddressAlreadyInUseException"/> for it, which callers catch.
			/// </summary>
			protected override void OnOpen(TimeSpan timeout)
			{
				try
				{
					_inner.Open(timeout);
				}
				catch (System.Net.Sockets.SocketException exception) when (exception.SocketErrorCode == System.Net.Sockets.SocketError.AddressAlreadyInUse)
				{
					throw new AddressAlreadyInUseException(exception.Message, exception);
				}
			}

			protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { return _inner.BeginOpen(timeout, callback, state); }
			protected override void OnEndOpen(IAsyncResult result) { _inner.EndOpen(result); }
			protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state) { return _inner.BeginClose(timeout, callback, state); }
			protected override void OnEndClose(IAsyncResult result) { _inner.EndClose(result); }
			protected override bool OnWaitForChannel(TimeSpan timeout) { return _inner.WaitForChannel(timeout); }
			protected override IAsyncResult OnBeginWaitForChannel(TimeSpan timeout, AsyncCallback callback, object state) { return _inner.BeginWaitForChannel(timeout, callback, state); }
			protected override bool OnEndWaitForChannel(IAsyncResult result) { return _inner.EndWaitForChannel(result); }
			protected override IAsyncResult OnBeginAcceptChannel(TimeSpan timeout, AsyncCallback callback, object state) { return _accept.BeginInvoke(timeout, callback, state); }
			protected override IDuplexSessionChannel OnEndAcceptChannel(IAsyncResult result) { return _accept.EndInvoke(result); }

			/// <summary>
			/// Mono's TCP listener misses a connection that comes in just before it starts to wait
			/// for the next one, and keeps it waiting until another one comes: it is asked again at
			/// short intervals, each of which takes up a connection that came in meanwhile.
			/// </summary>
			protected override IDuplexSessionChannel OnAcceptChannel(TimeSpan timeout)
			{
				var started = System.Diagnostics.Stopwatch.StartNew();
				while (true)
				{
					var left = timeout - started.Elapsed;
					var channel = _inner.AcceptChannel(TimeSpan.FromTicks(Math.Max(0, Math.Min(left.Ticks, AcceptInterval.Ticks))));
					if (channel != null || State != CommunicationState.Opened || left <= AcceptInterval)
					{
						return Wrap(channel);
					}
				}
			}

			private IDuplexSessionChannel Wrap(IDuplexSessionChannel channel)
			{
				if (channel == null)
				{
					return null;
				}

				_accepted.Remove(channel);
				return new Channel(this, channel);
			}
		}

		private sealed class Channel : ChannelBase, IDuplexSessionChannel
		{
			[ThreadStatic]
			private static UniqueId _awaitedReply;

			private static readonly TimeSpan Longest = TimeSpan.FromMilliseconds(Int32.MaxValue);

			private readonly IDuplexSessionChannel _inner;
			private readonly ConcurrentDictionary<UniqueId, BlockingCollection<Message>> _pending = new ConcurrentDictionary<UniqueId, BlockingCollection<Message>>();
			private readonly BlockingCollection<Message> _requests = new BlockingCollection<Message>();
			private readonly CancellationTokenSource _ended = new CancellationTokenSource();
			private readonly Func<TimeSpan, Tuple<bool, Message>> _tryReceive;
			private readonly Action<TimeSpan> _close;
			private Exception _error;

			/// <summary>
			/// What the inner channel last answered: Mono's answers false when the peer has gone,
			/// and the dispatcher then ends the session.
			/// </summary>
			private bool _lastReceived;

			public Channel(ChannelManagerBase manager, IDuplexSessionChannel inner)
				: base(manager)
			{
				_inner = inner;
				_close = OnClose;
				_tryReceive = timeout =>
				{
					Message message;
					var received = TryReceive(timeout, out message);
					return Tuple.Create(received, message);
				};
			}

			/// <summary>
			/// The one reader of the inner channel: replies go to their senders, the rest to the
			/// dispatcher, until the session ends.
			/// </summary>
			private void Pump()
			{
				try
				{
					Message message;
					while (_lastReceived = _inner.TryReceive(Longest, out message))
					{
						BlockingCollection<Message> reply;
						if (message == null)
						{
							break;
						}

						if (message.Headers.RelatesTo != null && _pending.TryGetValue(message.Headers.RelatesTo, out reply))
						{
							reply.Add(message);
						}
						else
						{
							_requests.Add(message);
						}
					}
				}
				catch (Exception error)
				{
					_error = error;
				}
				finally
				{
					_requests.CompleteAdding();
					_ended.Cancel();
				}
			}

			public void Send(Message message, TimeSpan timeout)
			{
				if (message.Headers.RelatesTo == null && message.Headers.MessageId != null)
				{
					_pending[message.Headers.MessageId] = new BlockingCollection<Message>(1);
					_awaitedReply = message.Headers.MessageId;
				}

				_inner.Send(message, timeout);
			}

			public Message Receive(TimeSpan timeout)
			{
				var awaited = _awaitedReply;
				_awaitedReply = null;
				BlockingCollection<Message> reply;
				if (awaited == null || !_pending.TryGetValue(awaited, out reply))
				{
					throw new InvalidOperationException("No callback awaits a reply.");
				}

				Message message;
				bool received;
				try
				{
					received = reply.TryTake(out message, (int)(timeout > Longest ? Longest : timeout).TotalMilliseconds, _ended.Token);
				}
				catch (OperationCanceledException)
				{
					throw new CommunicationObjectAbortedException("The session ended before the reply to the callback.");
				}
				finally
				{
					_pending.TryRemove(awaited, out reply);
				}

				if (!received)
				{
					throw new TimeoutException("No reply to the callback within " + timeout + ".");
				}

				return message;
			}

			public bool TryReceive(TimeSpan timeout, out Message message)
			{
				if (_requests.TryTake(out message, timeout > Longest ? Longest : timeout))
				{
					return true;
				}

				if (_error != null)
				{
					throw new CommunicationException(_error.Message, _error);
				}

				return _requests.IsCompleted && _lastReceived;
			}

			/// <summary>
			/// Waits on a thread of its own: a session waits for its next message all its life, which
			/// would starve the thread pool.
			/// </summary>
			public IAsyncResult BeginTryReceive(TimeSpan timeout, AsyncCallback callback, object state)
			{
				var task = Task.Factory.StartNew(s => _tryReceive(timeout), state, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
				if (callback != null)
				{
					task.ContinueWith(t => callback(t), TaskScheduler.Default);
				}

				return task;
			}

			public bool EndTryReceive(IAsyncResult result, out Message message)
			{
				var received = ((Task<Tuple<bool, Message>>)result).GetAwaiter().GetResult();
				message = received.Item2;
				return received.Item1;
			}

			protected override void OnOpened()
			{
				base.OnOpened();
				new Thread(Pump) { IsBackground = true }.Start();
			}

			public void Send(Message message) { Send(message, DefaultSendTimeout); }
			public IAsyncResult BeginSend(Message message, AsyncCallback callback, object state) { return BeginSend(message, DefaultSendTimeout, callback, state); }
			public IAsyncResult BeginSend(Message message, TimeSpan timeout, AsyncCallback callback, object state) { return _inner.BeginSend(message, timeout, callback, state); }
			public void EndSend(IAsyncResult result) { _inner.EndSend(result); }
			public Message Receive() { return Receive(DefaultReceiveTimeout); }
			public IAsyncResult BeginReceive(AsyncCallback callback, object state) { throw new NotSupportedException(); }
			public IAsyncResult BeginReceive(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
			public Message EndReceive(IAsyncResult result) { throw new NotSupportedException(); }
			public bool WaitForMessage(TimeSpan timeout) { throw new NotSupportedException(); }
			public IAsyncResult BeginWaitForMessage(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
			public bool EndWaitForMessage(IAsyncResult result) { throw new NotSupportedException(); }
			public EndpointAddress LocalAddress { get { return _inner.LocalAddress; } }
			public EndpointAddress RemoteAddress { get { return _inner.RemoteAddress; } }
			public Uri Via { get { return _inner.Via; } }
			public IDuplexSession Session { get { return _inner.Session; } }
			public override T GetProperty<T>() { return this as T ?? _inner.GetProperty<T>(); }
			protected override void OnOpen(TimeSpan timeout) { _inner.Open(timeout); }
			protected override void OnAbort() { _inner.Abort(); }
			protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { return _inner.BeginOpen(timeout, callback, state); }
			protected override void OnEndOpen(IAsyncResult result) { _inner.EndOpen(result); }
			protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state) { return _close.BeginInvoke(timeout, callback, state); }
			protected override void OnEndClose(IAsyncResult result) { _close.EndInvoke(result); }

			/// <summary>
			/// A session that has ended on the other side is aborted: Mono would wait for an answer
			/// from the peer that has gone.
			/// </summary>
			protected override void OnClose(TimeSpan timeout)
			{
				if (_requests.IsCompleted)
				{
					_inner.Abort();
				}
				else
				{
					_inner.Close(timeout);
				}
			}
		}
	}
}
