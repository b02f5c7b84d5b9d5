namespace NorraVio
{
    /// <summary>
    /// The connection side of a license server proxy.
    /// </summary>
    internal interface ILicenseServerProxy
    {
        int ObtainServerVersion();
        int ObtainPublicKey();
        int IsAccessAllowed();
    }

    /// <summary>
    /// A proxy of this computer's license server, which lets this computer in.
    /// </summary>
    internal class LicenseServerProxyLocal : LicenseServerProxy
    {
    }

    /// <summary>
    /// A proxy of a remote license server, which decides whether this computer may use it.
    /// </summary>
    internal class LicenseServerProxyRemote : LicenseServerProxy
    {
        public override int IsAccessAllowed()
        {
            return GetAccessAllowed(Utilities.GetLocalIPAddress());
        }
    }
}
