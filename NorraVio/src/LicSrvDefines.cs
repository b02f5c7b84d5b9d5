namespace NorraVio
{
    /// <summary>
    /// Values of this library's own that the license manager shares with the licence server stand-in.
    /// </summary>
    public static class LicSrvDefines
    {
        public enum Codes
        {
            eNoError = 0,
            eHostResolveError = (int)LicenseErrors.LICENCE_NO_IPADDRESS,
            eLicenseAutoUpdateFailed = (int)LicenseErrors.LICENCE_AUTO_UPDATE_FAILED
        }

        /// <summary>
        /// The port that a license server listens on when its entry gives none.
        /// </summary>
        public const uint LicSrvKeyDefaultPortFloating = 22350;

        public const string RegKeyNordenoRoot = @"Software\Nordeno";
        public const string RemoteServersListRegkeyName = "RemoteLicenseServers";
        public const string PathAllUsersProfilesubfolder = @"Nordeno\Licensing";
        public const string RemoteServersListFilename = "RemoteLicenseServers.matlsl";

        /// <summary>
        /// Size of the identifier of a server's public key.
        /// </summary>
        public const int KeyIdBinSize = 16;

        public const int AutoUpdateLicenseChecksumSize = 20;

        /// <summary>
        /// The platform that this license manager asks licenses for.
        /// </summary>
        public const int LicMgrPlatform = 2;

        /// <summary>
        /// Renewals that may fail in a row before a held license is dropped.
        /// </summary>
        public const int MaxUpdateFailCount = 3;

        /// <summary>
        /// Period of the renewal of held licenses, in milliseconds.
        /// </summary>
        public const int UpdateInterval = 60000;
    }
}
