namespace NorraVio
{
    /** @class
     *  @brief configurations of the license server
     */
    public class LocalLicenseServerConfigurator :
        ILicenseServerConfigurator
    {
        int _Connect()
        {
//@e return MelraRa::LicenseServer::eErrCode type
            return m_connection.ConnectToServer(LicMgrServerData.SERVER_TYPE.SERVER_TYPE_REMOTE,
                                                                 "local");
        }

        ServerConnection m_connection = new ServerConnection();
        /** constructor, connection initialization
         */
        public LocalLicenseServerConfigurator()
        {
            _Connect();
        }

        /** configuration read/write 
         *  @param[out] bool o_autoupdate_cckey_licenses - autoupdate on/off parameter for the cckey license
         *  @param[out] bool o_autoupdate_voucher_licenses - - autoupdate on/off parameter for the voucher license
         *  @param[out] ulong o_autoupdate_licenses_days_left - not used
         *  @return MelraRa::LicenseServer::eErrCode type
         */
        public int GetAutoUpdateConfiguration (out bool o_autoupdate_cckey_licenses,
                                               out bool o_autoupdate_voucher_licenses,
                                               out ulong o_autoupdate_licenses_days_left)
        {
            if (m_connection.LastConnectError != 0)
            {
                _Connect();
            }

           return m_connection.LicenseServer.GetAutoUpdateConfiguration(out o_autoupdate_cckey_licenses,
                                                                 out o_autoupdate_voucher_licenses,
                                                                 out o_autoupdate_licenses_days_left);
        }

        /** configuration read/write 
         *  @param[in] bool i_autoupdate_cckey_licenses - autoupdate on/off parameter for the cckey license
         *  @param[in] bool i_autoupdate_voucher_licenses - - autoupdate on/off parameter for the voucher license
         *  @param[in] ulong i_autoupdate_licenses_days_left - not used
         *  @return MelraRa::LicenseServer::eErrCode type
         */
        public int SetAutoUpdateConfiguration (bool i_autoupdate_cckey_licenses,
                                               bool i_autoupdate_voucher_licenses,
                                               ulong i_autoupdate_licenses_days_left)
        {
            if (m_connection.LastConnectError != 0)
            {
                _Connect();
            }

            return m_connection.LicenseServer.SetAutoUpdateConfiguration(i_autoupdate_cckey_licenses,
                                                                         i_autoupdate_voucher_licenses, 
                                                                         i_autoupdate_licenses_days_left);
        }
    }
}
