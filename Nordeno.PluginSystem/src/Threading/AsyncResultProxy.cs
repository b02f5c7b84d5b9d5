namespace Nordeno.Threading
{
	using System;
	using System.Threading;


	/// <summary>
	/// Wraps another IAsyncResult so that the caller's callback receives this proxy with the
	/// proxy's own state. The implicit conversion to AsyncCallback lets the proxy be passed as the
	/// callback of an inner Begin call. When that call completes, OnCompleted forwards to the
	/// stored callback. InnerAsyncResult must be assigned before the wait-handle or status
	/// properties are read, since they read straight through to it.
	/// </summary>
	public sealed class AsyncResultProxy : IAsyncResult
	{
		private readonly AsyncCallback _asyncCallback;
		private readonly object _asyncState;

		public AsyncResultProxy(AsyncCallback asyncCallback, object asyncState)
		{
			_asyncCallback = asyncCallback;
			_asyncState = asyncState;
		}

		public IAsyncResult InnerAsyncResult { get; set; }

		private void OnCompleted(IAsyncResult asyncResult)
		{
			if (_asyncCallback != null)
			{
				_asyncCallback(this);
			}
		}

		public static implicit operator AsyncCallback(AsyncResultProxy proxy)
		{
			return proxy.OnCompleted;
		}


		#region IAsyncResult Members

		public object AsyncState
		{
			get { return _asyncState; }
		}

		public WaitHandle AsyncWaitHandle
		{
			get { return InnerAsyncResult.AsyncWaitHandle; }
		}

		public bool CompletedSynchronously
		{
			get { return InnerAsyncResult.CompletedSynchronously; }
		}

		public bool IsCompleted
		{
			get { return InnerAsyncResult.IsCompleted; }
		}

		#endregion
	}
}
