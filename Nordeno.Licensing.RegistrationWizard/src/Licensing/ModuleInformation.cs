/*
 * Describes a module's identity, type, platform, licensing mode, expiry and error, and works out
 * DaysLeft from ExpiresAt each time it is read.
 */
namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	using Nordeno.UI.MVVM;
	using System;



	internal struct ModuleInformation
	{
		public string ID { get; set; }

		public string DisplayName { get; set; }

		public string Version { get; set; }

		public ModuleType Type { get; set; }

		/// <summary>
		/// Counts calendar days between today's UTC date and the date of ExpiresAt. For example,
		/// expiry on 10 March at 09:00 and now on 8 March at 23:00 gives 2.
		/// </summary>
		public int DaysLeft
		{
			get
			{
				var now = DateTime.UtcNow;
				// An expiry already in the past yields 0 instead of a negative count.
				if (ExpiresAt < now)
				{
					return 0;
				}

				return (int)Math.Round(ExpiresAt.Date.Subtract(now.Date).TotalDays);
			}
		}

		public DateTime ExpiresAt { get; set; }

		public KnownError Error { get; set; }

		public int ErrorCode { get; set; }

		public string Platform { get; set; }

		public bool UseFloatingLicense { get; set; }
	}
}
