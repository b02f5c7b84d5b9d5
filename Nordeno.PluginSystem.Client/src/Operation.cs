/*
 * Mirrors one agent operation. The state getters read a shared property collection under a lock,
 * and PluginManager pushes the agent's notifications into it through Apply. Cancel, Suspend and
 * Resume only send a one-property update to the agent. The local flags change only when the
 * agent's notification comes back through Apply.
 */
namespace Nordeno.PluginSystem.Client
{
	using System;
	using Nordeno.PluginSystem.Agent.Contracts;


	/// <summary>
	/// An operation of the session's agent, kept up to date by its notifications.
	/// </summary>
	public sealed class Operation
	{
		private readonly IService _agent;
		private readonly IPropertyCollection _properties;

		internal Operation(Guid id, IPropertyCollection properties, IService agent)
		{
			Id = id;
			_properties = properties;
			_agent = agent;
		}

		public Guid Id { get; private set; }

		public bool IsCompleted
		{
			get { return IsSet("Completed"); }
		}

		public bool IsCanceled
		{
			get { return IsSet("Canceled"); }
		}

		public bool IsSuspended
		{
			get { return IsSet("Suspended"); }
		}

		public bool IsFaulted
		{
			get { return Error != null; }
		}

		public string Error
		{
			get
			{
				lock (_properties)
				{
					object error;
					// An ErrorMessage that is present but null also gives null, so IsFaulted stays
					// false.
					return _properties.TryGetValue("ErrorMessage", out error) ? (string)error : null;
				}
			}
		}

		/// <summary>
		/// Gives a copy of the operation's properties as they are now.
		/// </summary>
		public Reader ReadProperties()
		{
			lock (_properties)
			{
				// Target is a clone taken under the lock, so the caller never holds the live
				// collection that Apply keeps changing.
				return new Reader((IPropertyCollection)_properties.Clone());
			}
		}

		public void Cancel()
		{
			Update("Canceled", true);
		}

		public void Suspend()
		{
			Update("Suspended", true);
		}

		public void Resume()
		{
			Update("Suspended", false);
		}

		internal void Apply(PropertyCollectionUpdater changes)
		{
			lock (_properties)
			{
				changes.ApplyTo(_properties);
			}
		}

		private bool IsSet(string name)
		{
			lock (_properties)
			{
				object value;
				// A missing name gives false; Convert.ToBoolean also accepts a stored "True"
				// string or a nonzero number.
				return _properties.TryGetValue(name, out value) && Convert.ToBoolean(value);
			}
		}

		private void Update(string name, object value)
		{
			// The updater starts from an empty collection, so only this one property is sent.
			var changes = new PropertyCollectionUpdater(new PropertyCollection());
			changes[name] = value;
			_agent.UpdateOperation(new UpdateOperationRequest { OperationId = Id, Properties = changes });
		}

		public sealed class Reader : IDisposable
		{
			internal Reader(IPropertyCollection target)
			{
				Target = target;
			}

			public IPropertyCollection Target { get; private set; }

			public void Dispose()
			{
			}
		}
	}
}
