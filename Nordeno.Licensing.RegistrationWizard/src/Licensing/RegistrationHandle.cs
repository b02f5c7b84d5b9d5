/*
 * Runs a registration delegate on a thread-pool task and exposes the results it returns. Callers
 * should call Wait before reading Results, because Results stays null until the delegate finishes.
 */
using System;
using System.Threading.Tasks;

namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	internal class RegistrationHandle: IRegistrationHandle
	{
		private Task _registration;

		public string FilePath { get; private set; }

		public RegistrationResult[] Results { get; private set; }

		public static RegistrationHandle Register(Func<RegistrationResult[]> register)
		{
			var handle = new RegistrationHandle();
			handle._registration = Task.Run(() => { handle.Results = register(); });
			return handle;
		}

		public void Wait()
		{
			// Blocks until the task ends; an exception thrown by the delegate surfaces here
			// wrapped in an AggregateException.
			_registration.Wait();
		}
	}
}
