/*
 * Returns a code at the first failed check: no server set, then a missing file, then an unreadable
 * file. After those checks it maps the server's integer result to a return value. Older servers
 * get a single call. Newer ones get one call per record and then a finalize call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NorraVio.ElriRo;

namespace NorraVio
{
    /// <summary>
    /// Adds the licenses of a key file to a license server: record by record, as XML, to a server
    /// of version 6.0 or later; as the file's path to an older one, which reads it itself.
    /// </summary>
    internal class KeyFileRegistrator
    {
        public enum EReturnValues
        {
            OK,
            ERROR_FILE_NOTFOUND,
            ERROR_FILE_READING,
            ERROR_NOT_INITIALIZED,
            ERROR_KEYFILES_NOT_SUPPORTED,
            ERROR_LICENSE_SERVER
        }

        public ILicenseServer LicenseServer { get; set; }
        public string KeyFilePath { get; set; }
        public uint VersionMajor { get; set; }
        public uint VersionMinor { get; set; }
        public LicenseErrors LicenseServerError { get; private set; }

        public EReturnValues Operate()
        {
            if (LicenseServer == null)
            {
                return EReturnValues.ERROR_NOT_INITIALIZED;
            }
            if (!File.Exists(KeyFilePath))
            {
                return EReturnValues.ERROR_FILE_NOTFOUND;
            }

            int result;
            if (VersionMajor < 6)
            {
                result = LicenseServer.AddLicensesFromKeyFile(KeyFilePath);
            }
            else
            {
                var keyFile = new LicKeyFileXML();
                if (!ElriRo.Utilities.ReadFile(KeyFilePath, keyFile))
                {
                    return EReturnValues.ERROR_FILE_READING;
                }

                // The same session ID goes with every record and with the finalize call.
                var session = Guid.NewGuid().ToString("N");
                // Starts at 0, so a key file with no records still reaches the finalize call.
                result = 0;
                foreach (var record in keyFile.m_records)
                {
                    result = LicenseServer.AddLicenseRemoteXML(session, keyFile.MKeyFileHeader.SystemID, record.GetXMLString());
                    // A negative result stops at the failing record and skips the finalize call.
                    // That result is what gets reported.
                    if (result < 0)
                    {
                        break;
                    }
                }
                if (result >= 0)
                {
                    result = LicenseServer.AddLicenseRemoteFinalize(session, new List<ModuleID>());
                }
            }

            // This code is tested before the general negative case so that it gets its own return
            // value. LicenseServerError keeps its earlier value in this case.
            if (result == (int)LicenseErrors.LICENCE_FUNC_NOT_SUPPORTED)
            {
                return EReturnValues.ERROR_KEYFILES_NOT_SUPPORTED;
            }
            // Also set on success, so a non-negative server result stays readable after OK is
            // returned.
            LicenseServerError = (LicenseErrors)result;
            return result < 0 ? EReturnValues.ERROR_LICENSE_SERVER : EReturnValues.OK;
        }
    }
}
