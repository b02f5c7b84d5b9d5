using System.Resources;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

// Burn's managed host creates the bootstrapper application named here.
[assembly: BootstrapperApplication(typeof(Bootstrapper.BootstrapperApp))]

// The language of the resources in the main assembly, which the language selection offers.
[assembly: NeutralResourcesLanguage("en-US")]
