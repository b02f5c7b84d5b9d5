/*
 * Settable holder for the license module number and its major and minor version.
 */
namespace AutomationModule.Helper.Licensing
{
    public class LicenseDetails : ILicenseDetails
    {
        public ushort Module { get; set; }

        public byte MajorVersion { get; set; }

        public byte MinorVersion { get; set; }
    }
}
