/*
 * Generic base for server lists stored either in a SAX-readable file or under a registry key;
 * subclasses supply the tag handling and, for the registry, the per-server reader. _Load picks the
 * source chosen at construction and fills m_servers, keyed by server ID. m_serverBeingRead is the
 * scratch record a subclass fills while parsing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZenlaVan;

using Microsoft.Win32;

namespace NorraVio
{
    public partial class ServersListBase<TServerData> : ISaxPersist
    {
        public enum EDataLocation { DATA_LOCATION_REGISTRY, DATA_LOCATION_FILE };

        private EDataLocation m_dataLocation;
        private string m_listFilename;
        private string m_registryKeyName;

        protected Dictionary<string, TServerData> m_servers;
        protected TServerData m_serverBeingRead;

        protected ServersListBase(EDataLocation i_dataLocation, string i_listFilename, string i_registryKeyName)
        {
            m_dataLocation = i_dataLocation;
            m_listFilename = i_listFilename;
            m_registryKeyName = i_registryKeyName;

            m_serverBeingRead = default(TServerData);

            m_servers = new Dictionary<string, TServerData>();
        }

        protected void _Load()
        {
            if(m_dataLocation == EDataLocation.DATA_LOCATION_REGISTRY)
            {
                _RestoreDataFromRegistry();
            }
            else if (m_dataLocation == EDataLocation.DATA_LOCATION_FILE)
            {
                String fileName = null;
                _ComposeFileName(out fileName);

                // A missing file is not an error; the list simply stays as it was.
                if (File.Exists(fileName))
                {
                    try
                    {
                        MSaxReader saxReader = new MSaxReader();
                        saxReader.Parse(fileName, this);
                    }
                    catch (Exception e)
                    {
                        // Any parse failure is rethrown with the original as the inner exception.
                        throw new Exception("Error during loading the Server List File", e);
                    }
                }
            }            
        }

        private void _ComposeFileName(out String o_fileName)
        {
            o_fileName = System.IO.Path.Combine(Utilities.GetAllUsersPath(), m_listFilename);
        }


        private void _RestoreDataFromRegistry()
        {
            List<string> serverIDs = new List<string>();

            if (_ReadServerIDsFromRegistry(serverIDs) == false)
            {
                return;
            }

            foreach(string id in serverIDs)
            {
                TServerData sDat;
                if (_GetServerDataFromRegistry(out sDat, id ))
                {
                    // Dictionary.Add throws on a repeated ID, so _Load must not run over a filled
                    // list without clearing it first.
                    m_servers.Add(id, sDat);
                }
            }
        }

        private bool _ReadServerIDsFromRegistry(List<string> o_ids)
        {
            // The key is opened under HKEY_LOCAL_MACHINE in the default registry view, and each
            // subkey name except "3.0" is taken as a server ID.
            string keyName = LicSrvDefines.RegKeyNordenoRoot + "\\" + m_registryKeyName;

            try
            {
                using RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);

                using RegistryKey lsKey = key.OpenSubKey(keyName);
                // An absent key returns false, so nothing is loaded and no error is raised.
                if (lsKey == null)
                {
                    return false;
                }

                string[] serverKeys = lsKey.GetSubKeyNames();
                foreach (string serverKeyName in serverKeys)
                {
                    if (serverKeyName != "3.0")
                    {
                        o_ids.Add(serverKeyName);
                    }
                }
            }
            catch (Exception e)
            {
                // Registry failures are rethrown as LicenseManagerRegistryException carrying the
                // original message.
                throw new Exceptions.LicenseManagerRegistryException("Error during working with registry. " + e.Message, e);
            }
            return true;
        }

        protected virtual bool _GetServerDataFromRegistry(out TServerData o_serverData, string i_id)
        {
            // The base version finds no data, so a registry-backed list loads nothing unless a
            // subclass overrides this.
            o_serverData = default(TServerData);
            return false;
        }

        public void GetServerIDs(List<string> o_ids)
        {
            // IDs are appended to o_ids without clearing it first.
            foreach (var it in m_servers)
            {
                o_ids.Add(it.Key);
            }
        }
    }
}
