/*
 * View model for the missing-license window; it exposes as Error the ErrorCode of the first main
 * module whose Error is not KnownError.None.
 */
using Nordeno.Licensing.RegistrationWizard.Licensing;
using System.Linq;
using Nordeno.UI.MVVM;

namespace Nordeno.Licensing.RegistrationWizard.Startup
{
	internal class MissingLicenseViewModel : StartupViewModel
	{
        public MissingLicenseViewModel(Context context, BasicModuleInformation[] mainModules) : base(context)
        {
            Error = mainModules.FirstOrDefault(m => m.Error != KnownError.None).ErrorCode;
        }

        public int Error { get; set; }
	}
}
