/*
 * Holds a module's identifier, display name, version and error as a mutable value type, which is
 * copied on each assignment.
 */
namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	using Nordeno.UI.MVVM;
	using System;



	internal struct BasicModuleInformation
	{
		public string ID { get; set; }

		public string DisplayName { get; set; }

		public string Version { get; set; }

		public KnownError Error { get; set; }

		public int ErrorCode { get; set; }
	}
}
