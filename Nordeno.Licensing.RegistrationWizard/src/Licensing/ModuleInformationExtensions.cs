/*
 * Converts full ModuleInformation records into BasicModuleInformation copies holding only ID,
 * version, display name and error details; the collection overloads map each element through the
 * single-item overload into a new array.
 */
using System.Linq;
using System.Collections.Generic;

namespace Nordeno.Licensing.RegistrationWizard.Licensing
{
	static class ModuleInformationExtensions
	{
		public static BasicModuleInformation ToBasic(this ModuleInformation module)
		{
			return new BasicModuleInformation()
			{
				ID = module.ID,
				Version = module.Version,
				DisplayName = module.DisplayName,
				Error = module.Error,
				ErrorCode = module.ErrorCode
			};
		}

		public static BasicModuleInformation[] ToBasic(this IEnumerable<ModuleInformation> modules)
		{
			return modules.Select(ToBasic).ToArray();
		}

		public static BasicModuleInformation[] ToBasic(this ModuleInformation[] modules)
		{
			return modules.Select(ToBasic).ToArray();
		}
	}
}
