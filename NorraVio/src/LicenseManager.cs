/*
 * Checks licenses for registered modules against a local license service and a list of remote
 * servers, and caches each module's days left, license type and custom property answers. Modules
 * are registered with AddModule, before or after Initialise; Initialise loads the server list,
 * optionally verifies the local server and starts a renewal timer. After that, the check,
 * days-left and custom property methods look up per-module state in m_UsedModules and, when that
 * state is stale, walk every configured server through _CheckModuleOnRegisteredServers. Two lock
 * objects guard module state and server connections, and every path that needs both takes the
 * module lock first. Negative result codes are ranked to pick the most telling failure, then
 * turned into typed exceptions by _CheckLicenseServerResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using NorraVio.Exceptions;
using ZenlaVan;

namespace NorraVio
{
    /// <summary>
    /// Owns the server connections it opens and the renewal timer; Dispose releases both, while the
    /// finalizer path leaves them alone.
    /// </summary>
    public class LicenseManager : IDisposable
    {
        /// <summary>
        /// Guards the connection cache and the server list walk; where both locks are needed,
        /// m_csModulesData is always taken first, as in _ReleaseModule, the custom property methods
        /// and the timer callback.
        /// </summary>
        private readonly object m_csServerData = new object();
        /// <summary>
        /// Guards m_UsedModules and every cached per-module result; it is held for the whole server
        /// walk, so a module's cache is refreshed by one caller at a time.
        /// </summary>
        private readonly object m_csModulesData = new object();

        /// <summary>
        /// Ordered server IDs to try; _LoadServerList always puts the "local" entry first, then the
        /// remote servers, and a walk stops at the first server whose operator succeeds and asks to
        /// stop.
        /// </summary>
        private TLicServerIDList m_server_list = new TLicServerIDList();
        /// <summary>
        /// Connections opened so far, searched by _GetServerIndex; callers hold on to the returned
        /// position and read the entry back by index.
        /// </summary>
        private TLicMgrServerConnectionInfoList m_connected_servers = new TLicMgrServerConnectionInfoList();
        /// <summary>
        /// Runtime state per checked module (held license ID, days left, cached results, owning
        /// server), created on first use by _GetModuleInfoIndex.
        /// </summary>
        private TLicMgrModuleInfoList m_UsedModules = new TLicMgrModuleInfoList();

        /// <summary>
        /// Registered modules; a position in this list is the module index that AddModule returns
        /// and the public methods accept.
        /// </summary>
        private TModuleIDList m_modList = new TModuleIDList();
        /// <summary>
        /// Created by _StartUpdateThread; System.Threading.Timer runs its callback on a thread-pool
        /// thread, not on the caller's thread.
        /// </summary>
        private Timer m_update_thread;
        /// <summary>
        /// Passed by reference into every operator's Operate call, so a server operation may change
        /// this setting.
        /// </summary>
        private bool m_allow_reuse = true;
        /// <summary>
        /// Set only after Initialise has finished without an exception; most public methods refuse
        /// to run until then.
        /// </summary>
        private bool m_initialised = false;
        private bool m_use_local_license_server = true;
        private int m_nLastAcessedModuleIndex = -1;
        private string m_sLastAcessedServerID = null;
        /// <summary>
        /// Protocol level sent when building module IDs, creating connections and asking for the
        /// computer ID; a server that reports a lower version gets result -21 during the walk.
        /// </summary>
        private byte m_licensing_version = 6;
        
        /// <summary>
        /// Handler for the event raised when the renewal timer drops a held license.
        /// </summary>
        public delegate void LicenseInvalidUpdateEventHandler();
        /// <summary>
        /// Raised from the timer thread while both locks are held.
        /// </summary>
        public event LicenseInvalidUpdateEventHandler InvalidUpdateEventHandler;

        // The LicenseManager class constructor
        public LicenseManager()
        {
            // Logging is a static setting, so this constructor turns it off for every instance.
            LogToFile = false;
            // A module without a held license is re-queried once its last check is more than this
            // many seconds old.
            SecondsLicenseCached = 30;
            // Days-left answers are reused for this many seconds before the servers are asked
            // again.
            SecondsGetDaysLeftCached = 10;
        }


        // The LicenseManager class finalizer
        ~LicenseManager()
        { Dispose(false); }

        // Implementation of IDisposable
        private bool disposed = false;

        /// <summary>
        /// Standard dispose pattern: managed objects are released only when called from Dispose,
        /// because during finalization they may already have been collected.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Another class object, that implements the IDisposable
                    // interface could be here. If disposing is true,
                    // it is safe to call Dispose() on another class object
                    // that implements IDisposable.
                    if (m_update_thread != null)
                    {
                        // Disposing the timer stops further renewal callbacks from being
                        // scheduled.
                        m_update_thread.Dispose();
                    }
                    // Each opened connection is disposed; null slots are skipped.
                    foreach (LicMgrServerConnectionInfo serv_info in m_connected_servers.m_servInfo)
                    {
                        if (serv_info != null)
                        {
                            serv_info.Dispose();
                        }
                    }
                }
            }
            // Marked disposed on both paths, so a later Dispose or finalizer call does nothing.
            this.disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup is done, so the finalizer does not need to run.
            GC.SuppressFinalize(this);
        }



        /// <summary>
        /// Read and written by the server operators through the reference passed to Operate.
        /// </summary>
        public bool AllowReuseLicenses
        {
            get { return m_allow_reuse; }
            set { m_allow_reuse = value; }
        }

        /// <summary>
        /// The value of LogToFile specifies whether to write the log to a file or not.
        /// </summary>
        static public bool LogToFile { get; set; }

        /// <summary>
        /// When false, the "local" entry is skipped during server walks, Initialise skips the local
        /// check, and GetComputerID and GetClockTamperResetCode throw.
        /// </summary>
        public bool UseLocalLicenseServer
        {
            get { return m_use_local_license_server; }
            set { m_use_local_license_server = value; }
        }
        
        /// <summary>
        /// Get/Set how long in seconds the license information is stored locally 
        /// before it is refreshed from the remote/local server. 
        /// </summary>
        public int SecondsLicenseCached { get; set; }

        /// <summary>
        /// Freshness window for _GetModuleDaysLeft, compared in ticks; default 10 seconds.
        /// </summary>
        public int SecondsGetDaysLeftCached { get; set; }
        /// <summary>
        /// Initializes the license manager. 
        /// </summary>
        public void Initialise()
        {
            // Marks the start of initialisation in the log.
            AldaLorLogger.Log("Intialization started");
            //load server list
            _LoadServerList();
            // The server list was loaded above, outside this try, so its errors reach the caller
            // as thrown by _LoadServerList.
            try
            {
                // Starts negative, so a step that does not assign it still reads as a failure.
                int result = -1;

                //if using local server, verify it is valid
                if (m_use_local_license_server)
                {
                    // Filled by _GetLocalServer; it stays null when the connection could not be
                    // made.
                    ILicenseServer server = null;
                    // The computer ID read below is discarded; the call only proves the local
                    // server answers.
                    String result_id;


                    try
                    {
                        // Connection errors here are rethrown as a LicenseManagerException that
                        // keeps the original as its inner exception.
                        result = _GetLocalServer(ref server);
                    }
                    catch (Exception ex)
                    {
                        throw new LicenseManagerException("Cannot Connect to LLS. " + ex.Message, ex);
                    }
                    // A negative code is turned into its typed exception.
                    if (result < 0)
                    {
                        _CheckLicenseServerResult(result);
                    }
                    // Guards against a zero result that still left no proxy.
                    if (server == null)
                    {
                        throw new LicenseManagerException("Cannot acess the local server");
                    }
                    try
                    {

                        // Uses the same licensing version as the rest of the class; a negative
                        // result aborts initialisation.
                        result = server.GetComputerID(out result_id, m_licensing_version);
                        if (result < 0)
                        {
                            // Wrapped again by the catch below, so the caller sees a nested
                            // message.
                            throw new LicenseManagerException("Fail during getting the computer ID from the local license server, result = " + result.ToString());
                        }

                    }
                    catch (Exception ex)
                    {
                        // Also catches the exception thrown just above and wraps it in a second
                        // LicenseManagerException.
                        throw new LicenseManagerException("Fail during getting the computer ID from the local license server. " + ex.Message, ex);
                    }


                }

                // The timer starts only after every check has passed, so a failed Initialise
                // leaves no timer running and m_initialised false.
                _StartUpdateThread();
                // From here on the public check methods accept calls.
                m_initialised = true;
            }
            catch (NorraVio.Exceptions.LicenseManagerException ex)
            {
                // Library exceptions pass through unchanged; any other exception is wrapped below.
                throw ex;
            }
            catch (Exception ex)
            {
                // Gives every unexpected failure one exception type, with the original kept as the
                // inner exception.
                throw new LicenseManagerException("Cannot initialize license manager: " + ex.Message, ex);
            }
        }

        /// <summary>
        ///  Returns a hardware fingerprint that is locked to this machine.
        ///  This function requires the License server to be installed locally.
        /// </summary>
        public void GetComputerID(out String o_id)
        {
            // Needs Initialise first, because the local connection must already be usable.
            if (m_initialised == false) throw new LicenseManagerException("License Manager not initialised!");
            try
            {
                // The ID comes only from the local server, so the call is refused when that server
                // is turned off.
                if (m_use_local_license_server == false)
                {
                    throw new LicenseManagerException("Please specify to use the Local License Server");
                }
                
                // Stays null when _GetLocalServer fails; its return code is not checked and the
                // null test below catches the failure instead.
                ILicenseServer server = null;
                // Opens or reuses the cached connection to "local".
                _GetLocalServer(ref server);

                // o_value must be assigned before throwing because it is an out parameter.
                if (server == null)
                {
                    // The out parameter gets a value on this path before the exception.
                    o_id = null;
                    // Reports a connection that could not be made.
                    throw new LicenseManagerException("Cannot access the local server");
                }
                
                // Any nonzero result, positive ones included, is reported through
                // _CheckLicenseServerResult, which throws for every code except 0.
                int result = server.GetComputerID(out o_id, m_licensing_version);
                if (result != 0)
                {
                    // Converts the server code into its typed exception.
                    _CheckLicenseServerResult(result);
                }
            }
            catch (LicenseManagerException ex)
            {
                // Lets the library's own exceptions pass through.
                throw ex;
            }
            catch (Exception ex)
            {
                // Wraps any other failure with the original kept as the inner exception.
                throw new LicenseManagerException("Error during getting the computer id " + ex.Message, ex);
            }
        }

        /// <summary>
        ///   Checks a license for a specific module.
        ///   The licensing manager will loop through all License Servers trying to find a License
        ///   for this module. The license manager will stop if it finds a license.
        /// </summary>
        /// <param name="i_module_index">
        ///  The i_module_index parameter specifies the index of the module, as returned by AddModule</param>
        /// <returns> If found, the function returns the number of days left on the license.
        ///  If not found, the function throws an exception.
        /// </returns>
        public int CheckModule(int i_module_index)
        {
            // Refuses checks until the server list is loaded and the timer is running.
            if (m_initialised == false) throw new LicenseManagerException("License Manager not initialised!");
            try
            {
                // Receives the license type from the server; the plain overload throws it away.
                uint o_type = 0;
                // Module type 0 is requested; CheckModuleEx lets the caller choose it.
                uint i_type_ex = 0;

                m_nLastAcessedModuleIndex = i_module_index;
                // For an index at or past the end of the module list GetModuleID returns null and
                // _CheckModule throws "not added module"; a negative index makes the list indexer
                // throw, which the catch below wraps.
                int result = _CheckModule(GetModuleID(i_module_index), ref o_type, ref i_type_ex);
                // A negative result is an error code that becomes a typed exception, so callers
                // only see zero or positive days left.
                if (result < 0)
                {
                    _CheckLicenseServerResult(result);
                }
                // Days left, either fresh or cached for up to SecondsLicenseCached.
                return result;
            }
            catch (LicenseManagerException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                // Wraps anything else, such as an out-of-range index, into the library's exception
                // type.
                throw new LicenseManagerException("Error during checking the module " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Same as CheckModule, but io_type_ex selects the module type sent to the servers and
        /// comes back as the type the server reported; o_type receives the license type.
        /// </summary>
        public int CheckModuleEx(int i_module_index, ref  uint io_type_ex, out uint o_type)
        {
            // Same initialisation guard as CheckModule.
            if (m_initialised == false) throw new LicenseManagerException("License Manager not initialised!");
            try
            {
                // Assigned before any call so the out parameter always has a value.
                o_type = 0;
                m_nLastAcessedModuleIndex = i_module_index;
                // The requested type is written into the registered ModuleID by _CheckModule.
                int result = _CheckModule(GetModuleID(i_module_index), ref o_type, ref io_type_ex);
                // Negative codes become exceptions, as in CheckModule.
                if (result < 0)
                {
                    _CheckLicenseServerResult(result);
                }
                // Zero or a positive number of days left.
                return result;
            }
            catch (LicenseManagerException ex)
            {
                // Lets the library's own exceptions pass through.
                throw ex;
            }
            catch (Exception ex)
            {
                // Wraps any other failure.
                throw new LicenseManagerException("Error during checking the module " + ex.Message, ex);
            }
        }

        /// <summary>
        /// The function AddModule adds a module the license manager should be able to check.
        /// </summary>
        /// <param name="i_module">
        ///   Module ID
        /// </param>
        /// <param name="i_version_major">
        ///   Major version of the license to check
        /// </param>
        /// <param name="i_version_minor">
        ///   Minor version of the license to check
        /// </param>
        /// <returns>
        /// Index corresponding to this module, to be used with the following function CheckModule.
        /// </returns>
        public int AddModule(ushort i_module, byte i_version_major, byte i_version_minor)
        {
            // Needs no initialisation, so modules may be added before Initialise.
            try
            {
                // The module ID combines the module number and version with the platform constant
                // and this manager's licensing version; the module type starts at 0.
                ModuleID module_id = new ModuleID(i_module, (byte)LicSrvDefines.LicMgrPlatform, i_version_major, i_version_minor, m_licensing_version, 0);
                // When FindModule matches an existing entry, that index is returned, so adding the
                // same module twice yields one index.
                int index = m_modList.FindModule(module_id);
                if (index < 0)
                {
                    // New entries are appended, so earlier indexes stay valid.
                    ModuleListItem newMod = new ModuleListItem();
                    newMod.m_moduleID = module_id;
                    m_modList.m_moduleList.Add(newMod);
                    // The new module sits at the last position; for example, with two modules
                    // already registered it gets index 2.
                    return m_modList.m_moduleList.Count - 1;
                }
                else
                {
                    // Index of the module registered earlier.
                    return index;
                }
            }
            catch (LicenseManagerException ex)
            {
                // Lets the library's own exceptions pass through.
                throw ex;
            }
            catch (Exception ex)
            {
                // Wraps any other failure.
                throw new LicenseManagerException("Error during addinting the module " + ex.Message, ex);
            }
        }

        /// <summary>
        ///  Releases the previously checked out license.
        /// </summary>
        public void ReleaseModule(int i_module_index)
        {
            // Release needs a working server connection, so initialisation is required.
            if (m_initialised == false) throw new LicenseManagerException("License Manager not initialised!");
            m_nLastAcessedModuleIndex = i_module_index;
            try
            {
                // _ReleaseModule returns 0 when the module was never checked, so releasing an
                // unused module succeeds quietly.
                int result = _ReleaseModule(GetModuleID(i_module_index));
                // Only negative results are reported; _ReleaseModule already throws for a failed
                // server release.
                if(result<0)
                {
                    // Converts a negative code into its typed exception.
                    _CheckLicenseServerResult(result);
                }
                
            }
            catch(LicenseManagerException ex)
            {
                // Lets the library's own exceptions pass through.
                throw ex;
            }
            catch(Exception ex)
            {
                // Wraps any other failure.
                throw new LicenseManagerException("Error during release license for module " + ex.Message, ex);
            }
        }
        
        /// <summary>
        /// Add local license to Local License Server from the key file.
        /// </summary>
        /// <param name="i_file_path">
        ///     Full path to key file.
        /// </param>
        public void AddLocalLicensesFromKeyFile(String i_file_path)
        {
            // Works without Initialise, because it opens the local connection itself.
            try
            {
                ILicenseServer server = null;
                // Receive the local server's protocol version for the registrator.
                uint major = 0;
                uint minor = 0;

                // Fails when the local server cannot be reached or no proxy was returned.
                if (_GetLocalServer(ref server, ref major, ref minor) < 0 || server == null)
                {
                    // A plain Exception, turned into a LicenseManagerException by the outer catch.
                    throw new Exception("Local License Server isn't available");
                }

                // The registrator needs the live proxy, the path and the server version before
                // Operate runs.
                KeyFileRegistrator operation = new KeyFileRegistrator();
                operation.LicenseServer = server;
                operation.KeyFilePath = i_file_path;
                operation.VersionMajor = major;
                operation.VersionMinor = minor;

                // Maps each registrator outcome to an exception; file problems get the file
                // exception type.
                switch (operation.Operate())
                {
                    case KeyFileRegistrator.EReturnValues.ERROR_FILE_NOTFOUND:
                        throw new LicenseManagerFileException("File not found");
                    case KeyFileRegistrator.EReturnValues.ERROR_FILE_READING:
                        throw new LicenseManagerFileException("Error file reading found");
                    case KeyFileRegistrator.EReturnValues.ERROR_NOT_INITIALIZED:
                        throw new LicenseManagerException("License server not initialized");
                    case KeyFileRegistrator.EReturnValues.ERROR_KEYFILES_NOT_SUPPORTED:
                        throw new LicenseManagerException("Key files are not supported by the license server");
                    case KeyFileRegistrator.EReturnValues.ERROR_LICENSE_SERVER:
                        // The server's own error code is translated through the shared result
                        // mapping.
                        _CheckLicenseServerResult((int)operation.LicenseServerError);
                        break;
                    // Success needs no action; any value not listed here also leaves the switch
                    // without an exception.
                    case KeyFileRegistrator.EReturnValues.OK:
                        break;
                }
            }
            catch (LicenseManagerException ex)
            {
                // Lets the library's own exceptions pass through.
                throw ex;
            }
            catch (Exception ex)
            {
                // Wraps other failures, including the unreachable local server.
                throw new LicenseManagerException("Impossible to add local licenses from key file: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Retrieves the values of a custom license property for a specific module.
        /// </summary>
        /// <param name="i_module_index">
        ///     Module index provided during the addition of the module, function AddModule.
        /// </param>
        /// <param name="i_property_name">
        ///     Custom Property name to be read.
        /// </param>
        /// <param name="o_values">
        ///     Reference to a list of strings that will be filled with the Custom Property Values.
        /// </param>
        public void GetLicenseCustomPropertyValues(int i_module_index, string i_property_name, out List<string> o_values)
        {
            // Unlike the check methods, this one has no initialisation guard.
            try
            {
                int result = 0;
                // A fresh list is assigned first, so o_values is never null, even when an
                // exception follows.
                o_values = new List<string>();
                m_nLastAcessedModuleIndex = i_module_index;
                // An index at or past the end of the module list gives a null ID here.
                ModuleID id = GetModuleID(i_module_index);

                // The whole lookup and any server walk run under the module lock.
                lock (m_csModulesData)
                {
                    //find internal data for this module 
                    int idx = _GetModuleInfoIndex(id);
                    // _GetModuleInfoIndex creates the entry when missing, so idx always points at
                    // a valid element.
                    LicMgrModuleInfo modInfo = m_UsedModules.m_moduleInfo[idx];
                    LicMgrModuleInfo.CustomPropertyCheckResult cacheValue = null;
                    // Looks in the list-valued property cache, which is separate from the
                    // single-value cache used by GetLicenseCustomPropertyValue.
                    bool found = modInfo.m_custom_properties_values.TryGetValue(i_property_name, out cacheValue);
                    DateTime currentTime = DateTime.Now;
                    int difference = 0;

                    if (found)
                    {
                        // Age of the cached answer in whole seconds, truncated: 30.9 seconds
                        // counts as 30 and is not older than the default 30.
                        TimeSpan dif = currentTime - cacheValue.m_lastTimeChecked;
                        difference = (int)dif.TotalSeconds;
                    }

                    //if it wasn't request o it has been more than a period send a new request
                    if (!found || (modInfo.LicID == 0 && (!modInfo.CheckedOnce || difference > SecondsLicenseCached)))
                    {
                        // Reached when the property was never cached, or the module holds no
                        // license and was never checked or its cached answer is older than
                        // SecondsLicenseCached; with a held license a cached entry is reused
                        // however old. Clearing drops every other cached property of this module
                        // as well.
                        modInfo.m_custom_properties_values.Clear();
                        // The operator works on modInfo; the success branch reads the values from
                        // modInfo's property cache, so the operator must have stored an entry
                        // under this name.
                        LicServerOperatorGetCustomPropertyValues oper = new LicServerOperatorGetCustomPropertyValues(id, modInfo, i_property_name);
                        uint o_type = 0;
                        uint io_type_ex = 0;
                        // Walks the servers in list order; a positive result means a server
                        // supplied the values.
                        result = _CheckModuleOnRegisteredServers(modInfo, id, oper, ref o_type, ref io_type_ex);

                        //successfull found
                        if (result > 0)
                        {
                            // Later checks of this module now count against the cache age.
                            modInfo.CheckedOnce = true;
                            // Copies the values, so the caller's list does not share the cache's
                            // list.
                            foreach (string value in modInfo.m_custom_properties_values[i_property_name].m_customPropertiesValues)
                            {
                                o_values.Add(value);
                            }
                            // Stamps the entry so repeated calls within the cache window reuse it.
                            modInfo.m_custom_properties_values[i_property_name].m_lastTimeChecked = DateTime.Now;
                            modInfo.m_custom_properties_values[i_property_name].m_lastResult = result;

                            // Success returns here, skipping the cached-result path below.
                            return;
                        }
                        else
                        {
                            // Failure or zero: the entry is created so that the result is cached
                            // and replayed until the window expires.
                            if (!modInfo.m_custom_properties_values.ContainsKey(i_property_name))
                            {
                                modInfo.m_custom_properties_values.Add(i_property_name, new LicMgrModuleInfo.CustomPropertyCheckResult());
                            }
                            // Failures are stamped too, so the servers are not asked again on
                            // every call.
                            modInfo.m_custom_properties_values[i_property_name].m_lastTimeChecked = DateTime.Now;
                            modInfo.m_custom_properties_values[i_property_name].m_lastResult = result;
                        }
                    }

                    //otherwise return data cached
                    if (!modInfo.m_custom_properties_values.ContainsKey(i_property_name))
                    {
                        // Guarantees an entry exists before reading it on the cached path.
                        modInfo.m_custom_properties_values.Add(i_property_name, new LicMgrModuleInfo.CustomPropertyCheckResult());
                    }
                    // Returns the cached values; after a cached failure the list is usually empty.
                    foreach (string value in modInfo.m_custom_properties_values[i_property_name].m_customPropertiesValues)
                    {
                        o_values.Add(value);
                    }
                    // A cached negative code is rethrown on every call until the entry expires;
                    // zero or a positive code returns normally.
                    result = modInfo.m_custom_properties_values[i_property_name].m_lastResult;
                    if (result < 0)
                    {
                        // Converts the cached error code into its typed exception.
                        _CheckLicenseServerResult(result);
                    }
                }
            }
            catch (LicenseManagerException ex)
            {
                // Lets the library's own exceptions pass through.
                throw ex;
            }
            catch (Exception ex)
            {
                // Wraps any other failure.
                throw new LicenseManagerException("Error during Custom Properties Values Request. " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Retrieves the value of a custom license property for a specific module.
        /// </summary>
        /// <param name="i_module_index">
        ///     Module index provided during the addition of the module, function AddModule.
        /// </param>
        /// <param name="i_property_name">
        ///     Custom Property name to be read.
        /// </param>
        /// <param name="o_value">
        ///     Reference to a string that will be filled with the Custom Property Values.
        /// </param>
        public void GetLicenseCustomPropertyValue(int i_module_index, string i_property_name, out string o_value)
        {
            // Like the list variant, this method has no initialisation guard.
            try
            {
                int result = 0;
                // Null until a server supplies a value or a cached value is returned.
                o_value = null;
                m_nLastAcessedModuleIndex = i_module_index;
                // The module ID is resolved from the index before taking the lock.
                ModuleID id = GetModuleID(i_module_index);

                // Module state and any server query run under the module lock; _GetServerIndex
                // then takes the server lock inside it.
                lock (m_csModulesData)
                {
                    //find internal data for this module 
                    int idx = _GetModuleInfoIndex(id);

                    // Always valid, because _GetModuleInfoIndex creates missing entries.
                    LicMgrModuleInfo modInfo = m_UsedModules.m_moduleInfo[idx];
                    LicMgrModuleInfo.CustomPropertyCheckResultSecond cacheValue = null;
                    // Single-value cache, separate from the list-valued one.
                    bool found = modInfo.m_custom_properties_values_second.TryGetValue(i_property_name, out cacheValue);
                    DateTime currentTime = DateTime.Now;
                    int difference = 0;

                    if (found)
                    {
                        TimeSpan dif = currentTime - cacheValue.m_lastTimeChecked;
                        // Whole seconds since the last query, truncated.
                        difference = (int)dif.TotalSeconds;
                    }

                    //if it was not request o it has more time than the cache duration send a new request
                    if (!found || difference > SecondsLicenseCached)
                    {
                        // Only the server that supplied the module's license is asked, so when
                        // none is recorded a days-left lookup runs first; a server walk there
                        // records the server that answered.
                        if (modInfo.serverId == null || modInfo.serverId.Length == 0)
                        {
                            uint o_type = 0;
                            // Module type 1 is requested for this lookup.
                            uint io_type_ex = 1;
                            // A negative result throws through _CheckLicenseServerResult, so the
                            // return after it is only a fallback.
                            result = _GetModuleDaysLeft(i_module_index, ref o_type, ref io_type_ex);
                            if (result < 0)
                            {
                                // Converts the negative code into its typed exception.
                                _CheckLicenseServerResult(result);
                                return;
                            }
                        }

                        // Rebuilds the server key from the stored ID and opens or reuses its
                        // connection.
                        LicMgrServerData serverData = new LicMgrServerData();
                        serverData.InitByServerID(modInfo.serverId);
                        // A negative index is a connection error code, recorded below as the
                        // result.
                        int idxServer = _GetServerIndex(serverData);

                        if (idxServer >= 0)
                        {
                            // Uses the proxy for the calling thread, not the one reserved for the
                            // renewal timer.
                            LicMgrServerConnectionInfo serverConnInfo = m_connected_servers.m_servInfo[idxServer];
                            ILicenseServer proxyServer = serverConnInfo.LicSrvProxyMainThread;
                            
                            // With a held license and a server newer than protocol 6.2, the
                            // property is read by license ID; otherwise it is read by module ID
                            // and license kind.
                            if (modInfo.LicID != 0 && ((LicenseServerProxy)serverConnInfo.LicSrvProxyMainThread).IsLaterThan(6, 2, true))
                            {
                                result = proxyServer.GetLicenseCustomPropertyValue2(ref o_value, modInfo.LicID, i_property_name);
                            }
                            else
                            {
                                // Tries floating first; on -2, "no license found", it tries
                                // evaluation on servers newer than 6.7, then local.
                                result = proxyServer.GetLicenseCustomPropertyValue(ref o_value, id, 0 /*floating*/, i_property_name);
                                if (result == -2 && ((LicenseServerProxy)serverConnInfo.LicSrvProxyMainThread).IsLaterThan(6, 7, true))
                                {
                                    // Evaluation is asked only after a floating miss.
                                    result = proxyServer.GetLicenseCustomPropertyValue(ref o_value, id, 2 /*evaluation*/, i_property_name);
                                }
                                if (result == -2)
                                {
                                    // Local is the last kind tried.
                                    result = proxyServer.GetLicenseCustomPropertyValue(ref o_value, id, 1 /*local*/, i_property_name);
                                }
                            }
                            
                            // Only a successful read replaces the cached value; a failure leaves
                            // the previous value in place.
                            if (result >= 0)
                            {
                                //store value in local module list
                                if (!modInfo.m_custom_properties_values_second.ContainsKey(i_property_name))
                                {
                                    // Creates the cache entry on first success.
                                    modInfo.m_custom_properties_values_second.Add(i_property_name, new LicMgrModuleInfo.CustomPropertyCheckResultSecond());
                                }
                                // Stores the value just read from the server.
                                modInfo.m_custom_properties_values_second[i_property_name].m_Value = o_value;
                            }
                        }
                        else
                            result = idxServer;

                        // The time and result are stored on success and failure alike, so an error
                        // is replayed from cache until SecondsLicenseCached passes.
                        if (!modInfo.m_custom_properties_values_second.ContainsKey(i_property_name))
                        {
                            modInfo.m_custom_properties_values_second.Add(i_property_name, new LicMgrModuleInfo.CustomPropertyCheckResultSecond());
                        }
                        // Stamped on every query, so the next one waits out the cache window.
                        modInfo.m_custom_properties_values_second[i_property_name].m_lastTimeChecked = DateTime.Now;
                        // The result kept here is what the cached path reads back.
                        modInfo.m_custom_properties_values_second[i_property_name].m_lastResult = result;

                        // Zero and positive results return o_value normally; negative ones throw.
                        if (result < 0)
                        {
                            // Converts the negative code into its typed exception.
                            _CheckLicenseServerResult(result);
                            return;
                        }
                    }
                    else //otherwise return data cached
                    {
                        // Cached value and result; a cached failure still throws below.
                        o_value = modInfo.m_custom_properties_values_second[i_property_name].m_Value;
                        result = modInfo.m_custom_properties_values_second[i_property_name].m_lastResult;

                        // A cached negative code is rethrown on each call within the window.
                        if (result < 0)
                        {
                            // Converts the cached code into its typed exception.
                            _CheckLicenseServerResult(result);
                            return;
                        }
                    }
                }
            }
            catch (LicenseManagerException ex)
            {
                // Lets the library's own exceptions pass through.
                throw ex;
            }
            catch (Exception ex)
            {
                // Wraps any other failure.
                throw new LicenseManagerException("Error during Custom Properties Values Request. " + ex.Message, ex);
            }
        }
        
        /// <summary>
        /// Returns days left, cached for SecondsGetDaysLeftCached; an out-of-range index yields -1,
        /// which is passed to _CheckLicenseServerResult.
        /// </summary>
        public int GetModuleDaysLeft(int i_module_index)
        {
            // Requires Initialise, like the other query methods.
            if (m_initialised == false) throw new LicenseManagerException("License Manager not initialised!");
            try
            {
                // Receives the license type from the server; this overload discards it.
                uint o_type = 0;
                uint i_type_ex = 0;

                // Passing false routes to the days-left lookup rather than the license check.
                int result = _CheckModuleOrGetDaysLeft(i_module_index, false, ref o_type, ref i_type_ex);
                // Negative codes become exceptions, so callers only see zero or positive days.
                if (result < 0)
                {
                    _CheckLicenseServerResult(result);
                }
                // Days left, fresh or cached.
                return result;
            }
            catch (LicenseManagerException ex)
            {
                // Lets the library's own exceptions pass through.
                throw ex;
            }
            catch (Exception ex)
            {
                // Wraps any other failure.
                throw new LicenseManagerException("Error during Get Module Days Request. " + ex.Message, ex);
            }
        }
        /// <summary>
        /// io_type_ex selects the module type sent to the servers and returns the type reported
        /// back; o_type receives the license type.
        /// </summary>
        public int GetModuleDaysLeftEx(int i_module_index, ref uint io_type_ex, out uint o_type)
        {
            // Same initialisation guard as GetModuleDaysLeft.
            if (m_initialised == false) throw new LicenseManagerException("License Manager not initialised!");
            try
            {
                // Assigned first so the out parameter has a value on every path.
                o_type = 0;

                // Same routing as GetModuleDaysLeft, with the caller's type values.
                int result = _CheckModuleOrGetDaysLeft(i_module_index, false, ref o_type, ref io_type_ex);
                if (result < 0)
                {
                    // Converts a negative code into its typed exception.
                    _CheckLicenseServerResult(result);
                }
                // Zero or a positive number of days.
                return result;
            }
            catch (LicenseManagerException ex)
            {
                // Lets the library's own exceptions pass through.
                throw ex;
            }
            catch (Exception ex)
            {
                // Wraps any other failure.
                throw new LicenseManagerException("Error during Get Module Days Request. " + ex.Message, ex);
            }
        }


        /// <summary>
        /// Function to get the module index given the module identifier.
        /// </summary>
        /// <param name="i_module_id">
        /// Module id to find the index.
        /// </param>
        /// <returns>
        /// Index of the module in the License manager or -1 if not found.
        /// </returns>
        public int GetModuleIndex(ushort i_module_id)
        {
            // Matches by module number only, through FindModule's integer overload; needs no
            // initialisation.
            return m_modList.FindModule((int)i_module_id);
        }


        /// <summary>
        /// Retrieves the code that must be provided to the user to reset a client blocked due to clock tampering
        /// </summary>
        /// <param name="o_value">
        ///     Reference to a string that will be filled with the code.
        /// </param>
        public void GetClockTamperResetCode(out string o_value)
        {
            // Requires Initialise and the local server, like GetComputerID.
            if (m_initialised == false) throw new LicenseManagerException("License Manager not initialised!");
            try
            {
                // The reset code comes only from the local server.
                if (m_use_local_license_server == false)
                {
                    // Refuses the call when the local server is turned off.
                    throw new LicenseManagerException("Please specify to use the Local License Server");
                }
                
                ILicenseServer server = null;
                o_value = null;
                // _CheckLicenseServerResult throws for any negative code, so the call below only
                // runs with a live proxy.
                int result = _GetLocalServer(ref server);
                if (result < 0)
                {
                    // Converts the connection error into its typed exception.
                    _CheckLicenseServerResult(result);
                }
                // The local server fills o_value with the code.
                result = server.GetClockTamperResetCode(ref o_value);
                if (result < 0)
                {
                    // Converts a negative server result into its typed exception.
                    _CheckLicenseServerResult(result);
                }
            }
            catch (LicenseManagerException ex)
            {
                // Lets the library's own exceptions pass through.
                throw ex;
            }
            catch (Exception ex)
            {
                // Wraps any other failure.
                throw new LicenseManagerException("Error during clock tamper reset code request. " + ex.Message, ex);
            }
        }


        /// <summary>
        /// Returns null for an index at or past the end of the module list; a negative index
        /// reaches the list indexer, which throws ArgumentOutOfRangeException.
        /// </summary>
        private ModuleID GetModuleID(int i_module_index)
        {
            if (i_module_index >= 0 && i_module_index >= m_modList.m_moduleList.Count)
            {
                return null;
            }
            return m_modList.m_moduleList[i_module_index].m_moduleID;
        }

        /// <summary>
        /// Releases the module's held license on the server that granted it and drops its runtime
        /// state, so the next check starts from scratch; returns 0 when the module was never
        /// checked.
        /// </summary>
        private int _ReleaseModule(ModuleID i_module)
        {
            lock (m_csModulesData)
            {
                // A module with no runtime entry has nothing to release.
                int index = m_UsedModules.FindModuleInfo(i_module);
                if (index < 0)
                {
                    return 0;
                }
                LicMgrModuleInfo info = m_UsedModules.m_moduleInfo[index];
                // Stays negative when no license is held, but is then never reported.
                int result = -1;
                // Only a held license needs a server call.
                if (info.LicID != 0)
                {
                    // The server lock is taken inside the module lock, the same order used
                    // everywhere else.
                    lock (m_csServerData)
                    {
                        LicMgrServerData cserver = new LicMgrServerData();
                        cserver.InitByServerID(info.serverId);
                        // Opens or reuses the connection of the server recorded when the license
                        // was granted.
                        int idx = _GetServerIndex(cserver);
                        if (idx >= 0)
                        {
                            // Uses the caller-thread proxy.
                            result = m_connected_servers.m_servInfo[idx].LicSrvProxyMainThread.ReleaseLicense(info.LicID);
                        }
                        else
                            result = idx;

                        // Cleared before any error is reported, so the module no longer counts as
                        // licensed even if the release failed.
                        info.LicID = 0;
                        info.DaysLeft = 0;
                        // Every nonzero code throws in _CheckLicenseServerResult; for -10 the
                        // runtime entry is removed first, for other errors it stays with its
                        // license cleared.
                        if (result != 0)
                        {
                            if (result == -10)
                            {
                                m_UsedModules.m_moduleInfo.RemoveAt(index);
                            }
                            _CheckLicenseServerResult(result);
                        }
                    }
                }
                // Reached after a successful release or when no license was held; the entry is
                // then removed.
                m_UsedModules.m_moduleInfo.RemoveAt(index);
                return 0;
            }
        }


        /// <summary>
        /// Rebuilds the server list: "local" is always first, followed by whatever remote servers
        /// GetRemoteServerList adds.
        /// </summary>
        private void _LoadServerList()
        {
            // Clearing first makes repeated calls replace the list instead of growing it.
            m_server_list.m_licSrvs.Clear();
            m_server_list.m_licSrvs.Add(new LicServerID("local"));
            
            try
            {
                // Remote entries are appended after the local one.
                LicMgrServerData.GetRemoteServerList(m_server_list);
            }
            catch (LicenseManagerException ex)
            {
                // Lets the library's own exceptions pass through.
                throw ex;
            }
            catch (Exception ex)
            {
                // Other failures while reading the remote list are reported as file errors.
                throw new LicenseManagerFileException("Error during loading remote server list", ex);
            }
        }

        /// <summary>
        /// Returns the index of a cached connection or opens a new one; a failed open returns its
        /// negative code and caches nothing, so the next call tries again.
        /// </summary>
        private int _GetServerIndex(LicMgrServerData i_srv_data)
        {
            lock (m_csServerData)
            {
                // Logged on every lookup, including cache hits.
                AldaLorLogger.Log("Try to get connection to server...");
                // An already-open connection is reused.
                int index = m_connected_servers.FindServerInfo(i_srv_data);
                if (index >= 0)
                {
                    return index;
                }
             
                LicMgrServerConnectionInfo newServ = new LicMgrServerConnectionInfo();
                // Opens the connection with this manager's licensing version.
                int result = newServ.Create(i_srv_data, m_licensing_version);
                // The failed connection is not stored.
                if (result < 0)
                {
                    return result;
                }
                // Appended, so the returned index stays valid for later reads.
                m_connected_servers.m_servInfo.Add(newServ);
                AldaLorLogger.Log("Connection to server established");
                // The new connection is the last entry.
                return m_connected_servers.m_servInfo.Count - 1;
            }
        }
        
        /// <summary>
        /// Convenience overload that drops the server version.
        /// </summary>
        private int _GetLocalServer(ref ILicenseServer o_server)
        {
            uint major = 0;
            uint minor = 0;
            return _GetLocalServer(ref o_server, ref major, ref minor);
        }
        /// <summary>
        /// Opens or reuses the "local" connection and also returns its protocol version; the out
        /// proxy is set only on success.
        /// </summary>
        private int _GetLocalServer(ref ILicenseServer o_server, ref uint o_major, ref uint o_minor)
        {
            // Server key built from the fixed "local" ID.
            LicMgrServerData data = new LicMgrServerData();
            data.InitByServerID("local");
            m_nLastAcessedModuleIndex = -1;//not module acess operation
            m_sLastAcessedServerID = "local";
            AldaLorLogger.Log("Getting the index of the local license server...");
            // The server lock is taken here.
            int result = _GetServerIndex(data);

            // A negative result leaves o_server unchanged.
            if (result < 0)
            {
                AldaLorLogger.Log("Failed to get the index.");
                return result;
            }
            // Uses the caller-thread proxy.
            LicMgrServerConnectionInfo serverInfo = m_connected_servers.m_servInfo[result];
            o_server = serverInfo.LicSrvProxyMainThread;
            // The version comes from the proxy object itself.
            o_major = ((LicenseServerProxy)serverInfo.LicSrvProxyMainThread).VersionMajor;
            o_minor = ((LicenseServerProxy)serverInfo.LicSrvProxyMainThread).VersionMinor;

            // Zero signals that o_server and the version values are set.
            return 0;
        }

        
        /// <summary>
        /// Returns the module's days left, re-querying the servers only when no license is held and
        /// the last check is older than SecondsLicenseCached; otherwise the stored value, which may
        /// be a negative error code, is returned.
        /// </summary>
        private int _CheckModule(ModuleID i_moduleId, ref uint o_type, ref uint io_type_ex)
        {
            // An index at or past the end of the module list reaches here as null.
            if (i_moduleId == null)
            {
                throw new LicenseManagerException("You are trying to check not added module");
            }
            // The type is written into the registered ModuleID object itself, so it stays on that
            // object for later calls.
            i_moduleId.Type = (ushort)io_type_ex;
            lock (m_csModulesData)
            {
                //find internal data for this module 
                int idx = _GetModuleInfoIndex(i_moduleId);

                // Always valid, because _GetModuleInfoIndex creates missing entries.
                LicMgrModuleInfo modInfo = m_UsedModules.m_moduleInfo[idx];

                // Age of the last check; before the first check, CheckedOnce forces a query
                // anyway.
                TimeSpan difference = DateTime.Now - modInfo.LastTimeChecked;

                //if it wasn't request o it has been more than the cache duration send a new request

                if (modInfo.LicID == 0 && (!modInfo.CheckedOnce || difference.TotalSeconds > SecondsLicenseCached))
                {
                    // Stamped before the query, so a failed query also waits out the window; with
                    // the default 30 seconds, a failure at time 0 is replayed until more than 30
                    // seconds have passed.
                    modInfo.LastTimeChecked = DateTime.Now;
                    // The operator updates modInfo during the walk.
                    LicServerOperatorCheckModule oper = new LicServerOperatorCheckModule(modInfo, i_moduleId);
                    // Walks the servers in list order.
                    int res = _CheckModuleOnRegisteredServers(modInfo, i_moduleId, oper, ref o_type, ref io_type_ex);
                    // Set even on failure, so the cache window applies to errors too.
                    modInfo.CheckedOnce = true;
                    if (res >= 0)
                    {
                        // A fresh zero or positive result is returned directly.
                        return res;
                    }
                }

                // Stored days left; after a failed walk this holds the ranked error code set by
                // _CheckModuleOnRegisteredServers.
                return modInfo.DaysLeft;
            }
        }

        
        /// <summary>
        /// Returns -1 for an index outside the module list, then sends the call either to the
        /// days-left lookup or to the license check.
        /// </summary>
        private int _CheckModuleOrGetDaysLeft(int i_module_index, bool i_check, ref uint o_type, ref uint io_type_ex)
        {
            // Covers both negative indexes and indexes past the end.
            if (i_module_index < 0 || i_module_index >= m_modList.m_moduleList.Count)
            {
                return -1;
            }
            if (!i_check)
            {
                // The days-left path.
                return _GetModuleDaysLeft(i_module_index, ref o_type, ref io_type_ex);
            }
            else
            {
                // The license-check path.
                return _CheckModule(GetModuleID(i_module_index), ref o_type, ref io_type_ex);
            }
        }

        /// <summary>
        /// Resolves the index to its registered ID; an index at or past the end gives a null ID.
        /// </summary>
        private int _GetModuleDaysLeft(int i_module_index, ref uint o_type, ref uint io_type_ex)
        {
            m_nLastAcessedModuleIndex = i_module_index;
            return _GetModuleDaysLeft(GetModuleID(i_module_index), ref o_type, ref io_type_ex);
        }

        /// <summary>
        /// Returns cached days left while younger than SecondsGetDaysLeftCached, otherwise walks
        /// the servers with a days-left operator; both outcomes are cached with the same timestamp.
        /// </summary>
        private int _GetModuleDaysLeft(ModuleID i_module_id, ref uint o_type, ref uint io_type_ex)
        {
            // Writes the requested type into the shared ModuleID, as _CheckModule does.
            i_module_id.Type = (ushort)io_type_ex;
            lock (m_csModulesData)
            {
                //find internal data for this module 
                int idx = _GetModuleInfoIndex(i_module_id);

                // Always valid, because _GetModuleInfoIndex creates missing entries.
                LicMgrModuleInfo modInfo = m_UsedModules.m_moduleInfo[idx];
                DateTime date = DateTime.Now;
                // Measured in ticks: the default 10 seconds is 10 * 10,000,000 = 100,000,000
                // ticks.
                long difference = date.Ticks - modInfo.Time;
                // The cache applies only after a first lookup has completed.
                if (modInfo.GetDaysOnce && difference < SecondsGetDaysLeftCached * TimeSpan.TicksPerSecond)
                {
                    // Returns the type values stored by the last walk along with the cached days.
                    o_type = modInfo.Type;
                    io_type_ex = modInfo.ModuleID.Type;
                    return modInfo.DaysLeft;
                }
                else
                {
                    // A fresh days-left operator for each walk.
                    LicServerOperatorGetDaysLeft oper = new LicServerOperatorGetDaysLeft(i_module_id, m_licensing_version);
                    // A negative result means no server supplied a value.
                    int res = _CheckModuleOnRegisteredServers(modInfo, i_module_id, oper, ref o_type, ref io_type_ex);
                    if (res >= 0)
                    {
                        // Success refreshes the cache timestamp.
                        modInfo.Time = DateTime.Now.Ticks;
                        modInfo.GetDaysOnce = true;
                        // Fresh days left.
                        return res;
                    }
                    // Failures are cached too, so the servers are not asked again within the
                    // window.
                    modInfo.GetDaysOnce = true;
                    modInfo.Time = DateTime.Now.Ticks;
                    // Here DaysLeft equals res, because the walk returns DaysLeft after a failure.
                    return modInfo.DaysLeft;
                }
            }
        }

        /// <summary>
        /// Tries each listed server in order with the given operator. It returns the first success
        /// when the operator asks to stop; otherwise it returns the module's DaysLeft, set either
        /// from a result that means the module exists or from the most important error seen. It
        /// also records on each server entry its last error and contact time.
        /// </summary>
        private int _CheckModuleOnRegisteredServers(LicMgrModuleInfo io_moduleInfo, ModuleID i_ModuleId, ILicenseServerOperator i_operator, ref uint o_type, ref uint io_type_ex)
        {
            // One object is reused and re-initialised for every server in the list.
            LicMgrServerData currentServer = new LicMgrServerData();
            bool isModuleInfoUpdated = false;

            // A walk that reaches no server ends as a licence that no server has.
            int returnlValue = (int)LicenseErrors.LICENCE_NOT_FOUND;

            // Starts below every rank, so the first error is always recorded.
            int comparingCode = int.MinValue;
            int tempComparingCode = 0;

            // Set once a result shows the module exists on some server; later errors then no
            // longer replace the recorded one.
            bool foundModule = false;
            // The server lock is taken inside the module lock that every caller holds.
            lock (m_csServerData)
            {
                foreach (LicServerID serverId in m_server_list.m_licSrvs)
                {
                    // Reuses currentServer for this list entry.
                    currentServer.InitByServerID(serverId.m_serverId);
                    //if we do not use local license server skip trying to operate with local license server.
                    if (!(currentServer.IsLocal() && !m_use_local_license_server))
                    {
                        //if the module is registered on the current server, operate to obtain value
                        int index = _GetServerIndex(currentServer);
                        // A connection failure is stored as the entry's last error; a success
                        // stores its index.
                        serverId.m_lastError = index;
                        // Stamps the time of this attempt on the list entry.
                        serverId.m_lastConnected = Utilities.GetCurrentDateInSeconds();
                        if (index < 0)
                        {
                            // A connection failure competes with the other errors for the returned
                            // code.
                            tempComparingCode = _GetImportanceOfLicenseError(index);
                            if (tempComparingCode > comparingCode)
                            {
                                returnlValue = index;
                                comparingCode = tempComparingCode;
                            }
                            continue;
                        }
                        // The index was just checked to be valid.
                        LicMgrServerConnectionInfo servInfo = m_connected_servers.m_servInfo[index];
                        ILicenseServer server = servInfo.LicSrvProxyMainThread;
                        int operationResult = 0;
                        int version;

                        // The server version is asked only once per connection and cached in its
                        // data.
                        if (servInfo.ServerData.VersionChecked)
                        {
                            version = servInfo.ServerData.Version;
                        }
                        else
                        {
                            // Only a successful reply is cached, so a failed one is retried on the
                            // next walk.
                            operationResult = server.GetServerVersion(out version);
                            if (operationResult == 0)
                                servInfo.ServerData.Version = version;
                        }

                        // A server older than this manager's licensing version is treated as
                        // result -21 and skipped.
                        if (operationResult >= 0 && version < m_licensing_version)
                        {
                            operationResult = -21;
                        }

                        if (operationResult >= 0)
                        {
                            // The operator does the real work and may change m_allow_reuse through
                            // the reference.
                            operationResult = i_operator.Operate(ref m_allow_reuse, servInfo, server);
                            o_type = i_operator.GetOutputType();
                            io_type_ex = i_operator.GetOutputTypeEx();
                            // The first server asked sets the module's type values; after that
                            // only a successful result replaces them.
                            if (!isModuleInfoUpdated || operationResult >= 0)
                            {
                                io_moduleInfo.Type = o_type;
                                io_moduleInfo.ModuleID.Type = (ushort)io_type_ex;
                                isModuleInfoUpdated = true;
                            }
                        }
                        //license found?
                        if (operationResult >= 0 && i_operator.StopOnSuccess())
                        {
                            // Only operators that report days left overwrite DaysLeft.
                            if (i_operator.CanUpdateNumberOfDays())
                            {
                                io_moduleInfo.DaysLeft = operationResult;
                            }
                            // Remembers which server granted the license, for release, renewal and
                            // custom property reads.
                            io_moduleInfo.serverId = serverId.m_serverId;
                            // The first success ends the walk.
                            return operationResult;
                        }
                        //license not found
                        else if (!foundModule)
                        {
                            // Ranks the failure; a higher rank replaces the recorded code, for
                            // example -3 (rank -1) beats -2 (rank -13).
                            tempComparingCode = _GetImportanceOfLicenseError(operationResult);
                            if (tempComparingCode > comparingCode)
                            {
                                returnlValue = operationResult;
                                comparingCode = tempComparingCode;
                            }
                            //license was found, errors are ok
                            if (_LicenseErrorMeansModuleFound(operationResult))
                            {
                                // An error such as expired (-3) or usage limit (-9) still shows
                                // where the module lives, so the server and that code are stored.
                                foundModule = true;
                                io_moduleInfo.serverId = serverId.m_serverId;
                                io_moduleInfo.DaysLeft = operationResult;
                            }
                        }
                    }
                }

                //if there was not any operator that found the license  return the more important data of the module
                if (!foundModule)
                {
                    // No server knew the module, so the most important error becomes its days-left
                    // value.
                    io_moduleInfo.DaysLeft = returnlValue;
                }
                //we just need number of days so return the more important operator result
                return io_moduleInfo.DaysLeft;
            }
        }

        /// <summary>
        /// Finds the runtime entry for a module ID, creating and appending one if none exists, so
        /// the returned index is always valid.
        /// </summary>
        private int _GetModuleInfoIndex(ModuleID i_ModuleID)
        {
            lock (m_csModulesData)
            {
                // The lock is re-entrant, so callers already holding it can call this.
                int index = m_UsedModules.FindModuleInfo(i_ModuleID);
                if (index >= 0)
                {
                    return index;
                }

                // A new entry starts unchecked, with no license held.
                LicMgrModuleInfo newMod = new LicMgrModuleInfo();
                newMod.ModuleID = i_ModuleID;
                m_UsedModules.m_moduleInfo.Add(newMod);
                // New entries are appended at the end.
                return m_UsedModules.m_moduleInfo.Count - 1;
            }
        }

        private bool _IsLicenseError(int i_result)
        {
            // Compares only the upper 16 bits of the code with the license-error category.
            return (i_result & 0xFFFF0000L) == (int)LicenseErrors.LICENSE_ERROR;
        }

        /// <summary>
        /// Runs the renewal callback every LicSrvDefines.UpdateInterval milliseconds, with the
        /// first call one interval after start.
        /// </summary>
        private void _StartUpdateThread()
        {
            TimerCallback timerDelegate = new TimerCallback(_OnTimerUpdateLicenses);
            m_update_thread = new Timer(timerDelegate, null, LicSrvDefines.UpdateInterval, LicSrvDefines.UpdateInterval);
        }

        /// <summary>
        /// For every module holding a license, asks its server to renew it and updates days left;
        /// repeated or license-category failures drop the license and raise
        /// InvalidUpdateEventHandler.
        /// </summary>
        private void _OnTimerUpdateLicenses(Object StateObj)
        {
            // Any exception ends this pass silently because the catch is empty; the timer keeps
            // firing.
            try
            {
                // Same lock order as the request paths: modules first, then servers.
                lock (m_csModulesData)
                {
                    foreach (LicMgrModuleInfo minfo in m_UsedModules.m_moduleInfo)
                    {
                        // Only modules holding a license are renewed.
                        if (minfo.LicID != 0)
                        {
                            lock (m_csServerData)
                            {
                                LicMgrServerData cserver = new LicMgrServerData();
                                // Rebuilds the key of the server that granted the license.
                                cserver.InitByServerID(minfo.serverId);
                                int idx = _GetServerIndex(cserver);
                                if (idx < 0)
                                {
                                    // An unreachable server ends the whole pass; the remaining
                                    // modules wait for the next tick.
                                    return;
                                }
                                // Uses the proxy reserved for the timer thread.
                                ILicenseServer server = m_connected_servers.m_servInfo[idx].LicSrvProxyForUpdateThread;
                                if (server == null)
                                {
                                    // No timer proxy also ends the pass.
                                    return;
                                }
                                UInt32 licId = minfo.LicID;
                                // Sends the license ID together with the current time in seconds.
                                int result = server.UpdateLicense(licId, Utilities.GetCurrentDateInSeconds());

                                if (result < 0)
                                {
                                    // Counts consecutive failures; a success resets the count.
                                    minfo.FailCount++;
                                    // The license is dropped once the count reaches
                                    // MaxUpdateFailCount, or at once for a license-category error
                                    // other than -10.
                                    if (minfo.FailCount >= LicSrvDefines.MaxUpdateFailCount ||
                                        (_IsLicenseError(result) && result != -10))
                                    {
                                        // The module no longer counts as licensed, and the error
                                        // becomes its days-left value.
                                        minfo.LicID = 0;
                                        minfo.DaysLeft = result;
                                        // Notifies subscribers on the timer thread while both
                                        // locks are held.
                                        _SendLicenseInvalideUpdateEvent();
                                    }
                                    else
                                        if (result == -10)
                                        {
                                            // For -10 the module is released, re-added and checked
                                            // again.
                                            bool releaseOnLater = false;

                                            if (minfo.LicID != 0)
                                                releaseOnLater = true;

                                            // Copies the ID through its numeric form before the
                                            // release below removes the runtime entry.
                                            ModuleID moduleId = new ModuleID(minfo.ModuleID.ToUInt32());
                                            // Releases through the public method, which takes the
                                            // locks again; they are re-entrant.
                                            ReleaseModule(GetModuleIndex(minfo.ModuleID.Module));
                                            // AddModule returns the existing index when FindModule
                                            // matches, otherwise it appends.
                                            int newIdxModule = AddModule(moduleId.Module, (byte)moduleId.Major, (byte)moduleId.Minor);

                                            if (releaseOnLater)
                                            {
                                                // A new runtime entry is created for the re-added
                                                // module.
                                                int idxInfo = _GetModuleInfoIndex(GetModuleID(newIdxModule));
                                                LicMgrModuleInfo modInfo = m_UsedModules.m_moduleInfo[idxInfo];
                                                // The failure is carried over to the fresh entry's
                                                // count.
                                                modInfo.FailCount += 1;

                                                uint tipo = 0;
                                                uint tipoEx = 1;
                                                // Re-checks with module type 1 to obtain a new
                                                // license.
                                                _CheckModule(modInfo.ModuleID, ref tipo, ref tipoEx);
                                            }
                                        }
                                }
                                else
                                {
                                    // A positive renewal result is the new days-left value.
                                    minfo.DaysLeft = result;
                                    minfo.FailCount = 0;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raises InvalidUpdateEventHandler only when a handler is attached.
        /// </summary>
        private void _SendLicenseInvalideUpdateEvent()
        {
            if (InvalidUpdateEventHandler != null)
            {
                InvalidUpdateEventHandler();
            }
        }

        /// <summary>
        /// Turns a server result code into a typed exception; only 0 returns, and every other value
        /// throws.
        /// </summary>
        private void _CheckLicenseServerResult(int i_result)
        {
            // These four codes are reported as transport errors and shown in hexadecimal.
            if (i_result == unchecked((int)0x80020001) ||
                i_result == unchecked((int)0x80020002) ||
                i_result == unchecked((int)0x80020004) ||
                i_result == unchecked((int)0x80020005)
                )
            {
                throw new LicenseManagerCommunicationException("License Transport Error = " + i_result.ToString("X8"));
            }
            
            switch (i_result)
            {
                // The only value that returns without throwing.
                case 0: //LICENSE_OK
                    return;
                // Codes grouped by the exception type callers can catch.
                case -14:
                case -9:
                    throw new LicenseManagerLicenseInUseException("License Error = " + i_result.ToString() + ", " + _GetErrorDescription(i_result));
                case -19:
                case -10:
                case -6:
                case -5:
                case -4:
                case -2:
                    throw new LicenseManagerNoLicenseFoundException("License Error = " + i_result.ToString() + ": " + _GetErrorDescription(i_result));
                case -7:
                    throw new LicenseManagerNoLicenseAvailableException("License Error = " + i_result.ToString() + ": " + _GetErrorDescription(i_result));
                case -3:
                    throw new LicenseManagerLicenseExpiredException("License Error = " + i_result.ToString() + ": " + _GetErrorDescription(i_result));
                case -16:
                case -15:
                    throw new LicenseManagerFileException("License Error = " + i_result.ToString() + ": " + _GetErrorDescription(i_result));
                case -25:
                    throw new LicenseManagerCryptException("License Error = " + i_result.ToString() + ": " + _GetErrorDescription(i_result));
                case -27:
                    throw new LicenseManagerCustomPropertyException("License Error = " + i_result.ToString() + ": " + _GetErrorDescription(i_result));
                default:
                    // Any other code whose upper 16 bits match ProxyManager.PS_ERRORS is also
                    // reported as a transport error.
                    if ((i_result & unchecked((int)0xFFFF0000)) == ProxyManager.PS_ERRORS)
                    {
                        throw new LicenseManagerCommunicationException("License Transport Error = " + i_result.ToString("X8"));
                    }
                    // Everything else, positive values included, becomes a generic
                    // LicenseManagerException with its description.
                    throw new LicenseManagerException("License Error = " + i_result.ToString() + ": " + _GetErrorDescription(i_result));
            }
        }

        /// <summary>
        /// Text for exception messages; positive values give an empty string and unknown codes a
        /// fixed fallback.
        /// </summary>
        private string _GetErrorDescription(int i_error)
        {
            if (i_error > 0)
            {
                return string.Empty;
            }
            switch (i_error)
            {
                case 0:
                    return "License OK";
                case -1:
                    return "License invalid (connection lost)";
                case -2:
                    return "No license found for this module";
                case -3:
                    return "License period expired";
                case -4:
                    return "Start date is not reached for license";
                case -5:
                    return "License cannot be used because of wrong date/time";
                case -6:
                    return "Server and client date are different (> 1 day)";
                case -7:
                    return "Trying to use local license from remote client";
                case -8:
                    return "Some licenses already exists";
                case -9:
                    return "Usage limit reached";
                case -14:
                    return "License is in use by at least one person";
                case -10:
                    return "No license found for this id";
                case -11:
                    return "Bad or corrupted password/keyfile";
                case -13:
                    return "Incorrect floating/local type for this server";
                case -15:
                    return "Loading of .telvador file failed.";
                case -16:
                    return "Saving  of .telvador file failed";
                case -18:
                    return "Specified license server function is not supported in this version";
                case -19:
                    return "No license for this system id";
                case -22:
                    return "No, or bad hardware key";
                case -23:
                    return "Error while requesting the public key";
                case -24:
                    return "public key with ID provided by the client application is not available on server side";
                case -25:
                    return "unable to initialize crypto provide";
                case -26:
                    return "automatic license update failed";
                case -27:
                    return "The custom property requested is not registered for the license module specified";
                case -35:
                    return "Clock tampering detected";
                default:
                    return "No description for this type of error";
            }
        }


        /// <summary>
        /// Turns a result into a comparable rank: positive results keep their value and always
        /// outrank errors; listed errors get -(position + 1), so -3 ranks -1 and -2 ranks -13;
        /// unknown errors rank lowest.
        /// </summary>
        private int _GetImportanceOfLicenseError(int i_error)
        {
            //list of errors, most important first
            if (i_error > 0)
            {
                return i_error;
            }
            // Ordered from most to least important; a higher position means a weaker error.
            int[] importance = {
                                   -3,
                                   -4,
                                   -5,
                                   -19,
                                   -16,
                                   -13,
                                   -10,
                                   -9,
                                   -14,
                                   -7,
                                   -6,
                                   -15,
                                   -2,
                                   -1,
                                   unchecked((int)0x80020004),
                                   unchecked((int)0x80020003),
                                   unchecked((int)0x80020002),
                                   unchecked((int)0x80020001)
                               };
            for (int i = 0; i < importance.Length; i++)
            {
                if (importance[i] == i_error)
                {
                    // The first listed code ranks -1, the second -2, and so on.
                    return -(i + 1);
                }
            }
            // Below every listed rank, so a known error always replaces an unknown one.
            return -999999;
        }

        /// <summary>
        /// True when a result shows that the module exists on the server despite the error, so the
        /// walk records that server for the module.
        /// </summary>
        private bool _LicenseErrorMeansModuleFound(int i_error)
        {
            // Any success means the module was found.
            if (i_error >= 0)
            {
                return true;
            }
            switch (i_error)
            {
                // These error codes still identify the module, as their descriptions say: in use,
                // expired, not yet started, wrong date, date mismatch, usage limit.
                case -14:
                case -3:
                case -4:
                case -5:
                case -6:
                case -9:
                    return true;
                default: return false;
            }
        }
    }
}
