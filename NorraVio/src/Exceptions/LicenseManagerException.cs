using System;

namespace NorraVio.Exceptions
{
    /// <summary>
    ///  <summary>
    /// Generic MATLAB Link Network Licensing exception. Base class for all MATLAB Link Network Licensing exceptions.
    /// <para>
    /// Requires full .NET Framework.
    /// </para>
    /// </summary>
    /// <summary>
    ///  <summary>Generic MATLAB Link Network Licensing exception. Base class for all MATLAB Link Network Licensing exceptions.</summary>
    ///  <block type="thread"><para>Requires full .NET Framework.</para></block></summary>
    /// </summary>
    public class LicenseManagerException : System.Exception
    {
        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <param name="innerException">
        /// Reference to existing exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param>
        ///  <param name="innerException">Reference to existing exception.</param></summary>
        /// </summary>
        public LicenseManagerException(System.String i_message, System.Exception innerException)
            : base(i_message, innerException)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param></summary>
        /// </summary>
        public LicenseManagerException(System.String i_message)
            : base(i_message)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <summary>
        ///  <summary>Exception constructor.</summary></summary>
        /// </summary>
        public LicenseManagerException()
        {
        }
    }


    /// <summary>
    ///  <summary>
    /// Exception thrown when the internal communication mechanism between Matlab and MATLAB Link Network Licensing has failed.
    /// <para>
    /// Requires full .NET Framework.
    /// </para>
    /// </summary>
    /// <summary>
    ///  <summary>Exception thrown when the internal communication mechanism between Matlab and MATLAB Link Network Licensing has failed.</summary>
    ///  <block type="thread"><para>Requires full .NET Framework.</para></block></summary>
    /// </summary>
    public class LicenseManagerCommunicationException : LicenseManagerException
    {
        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <param name="innerException">
        /// Reference to existing exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param>
        ///  <param name="innerException">Reference to existing exception.</param></summary>
        /// </summary>
        public LicenseManagerCommunicationException(System.String i_message, System.Exception innerException)
            : base(i_message, innerException)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param></summary>
        /// </summary>
        public LicenseManagerCommunicationException(System.String i_message)
            : base(i_message)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <summary>
        ///  <summary>Exception constructor.</summary></summary>
        /// </summary>
        public LicenseManagerCommunicationException()
        {
        }
    }


    /// <summary>
    ///  <summary>
    /// Exception thrown when the encrypting/decrypting mechanism used by MATLAB Link Network Licensing has failed.
    /// <para>
    /// Requires full .NET Framework.
    /// </para>
    /// </summary>
    /// <summary>
    ///  <summary>Exception thrown when the encrypting/decrypting mechanism used by MATLAB Link Network Licensing has failed.</summary>
    ///  <block type="thread"><para>Requires full .NET Framework.</para></block></summary>
    /// </summary>
    public class LicenseManagerCryptException : LicenseManagerException
    {
        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <param name="innerException">
        /// Reference to existing exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param>
        ///  <param name="innerException">Reference to existing exception.</param></summary>
        /// </summary>
        public LicenseManagerCryptException(System.String i_message, System.Exception innerException)
            : base(i_message, innerException)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param></summary>
        /// </summary>
        public LicenseManagerCryptException(System.String i_message)
            : base(i_message)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <summary>
        ///  <summary>Exception constructor.</summary></summary>
        /// </summary>
        public LicenseManagerCryptException()
        {
        }
    }


    /// <summary>
    ///  <summary>
    /// Exception thrown when no license is available to get in MATLAB Link Network Licensing. Possible cause: no license file, license file does not contain requested feature or this feature is already used by the maximal number of clients.
    /// <para>
    /// Requires full .NET Framework.
    /// </para>
    /// </summary>
    /// <summary>
    ///  <summary>Exception thrown when no license is available to get in MATLAB Link Network Licensing. Possible cause: no license file, license file does not contain requested feature or this feature is already used by the maximal number of clients.</summary>
    ///  <block type="thread"><para>Requires full .NET Framework.</para></block></summary>
    /// </summary>
    public class LicenseManagerNoLicenseAvailableException : LicenseManagerException
    {
        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <param name="innerException">
        /// Reference to existing exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param>
        ///  <param name="innerException">Reference to existing exception.</param></summary>
        /// </summary>
        public LicenseManagerNoLicenseAvailableException(System.String i_message, System.Exception innerException)
            : base(i_message, innerException)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param></summary>
        /// </summary>
        public LicenseManagerNoLicenseAvailableException(System.String i_message)
            : base(i_message)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <summary>
        ///  <summary>Exception constructor.</summary></summary>
        /// </summary>
        public LicenseManagerNoLicenseAvailableException()
        {
        }
    }


    /// <summary>
    ///  <summary>
    /// Exception thrown when no MATLAB Link Network license is found (at least for the specified feature) in the lookup directories. Possible cause: no license file, license file does not contain requested feature.
    /// <para>
    /// Requires full .NET Framework.
    /// </para>
    /// </summary>
    /// <summary>
    ///  <summary>Exception thrown when no MATLAB Link Network license is found (at least for the specified feature) in the lookup directories. Possible cause: no license file, license file does not contain requested feature.</summary>
    ///  <block type="thread"><para>Requires full .NET Framework.</para></block></summary>
    /// </summary>
    public class LicenseManagerNoLicenseFoundException : LicenseManagerNoLicenseAvailableException
    {
        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <param name="innerException">
        /// Reference to existing exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param>
        ///  <param name="innerException">Reference to existing exception.</param></summary>
        /// </summary>
        public LicenseManagerNoLicenseFoundException(System.String i_message, System.Exception innerException)
            : base(i_message, innerException)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param></summary>
        /// </summary>
        public LicenseManagerNoLicenseFoundException(System.String i_message)
            : base(i_message)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <summary>
        ///  <summary>Exception constructor.</summary></summary>
        /// </summary>
        public LicenseManagerNoLicenseFoundException()
        {
        }
    }


    /// <summary>
    ///  <summary>
    /// Exception thrown when the license found for the requested feature in MATLAB Link Network is expired.
    /// <para>
    /// Requires full .NET Framework.
    /// </para>
    /// </summary>
    /// <summary>
    ///  <summary>Exception thrown when the license found for the requested feature in MATLAB Link Network is expired.</summary>
    ///  <block type="thread"><para>Requires full .NET Framework.</para></block></summary>
    /// </summary>
    public class LicenseManagerLicenseExpiredException : LicenseManagerNoLicenseAvailableException
    {
        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <param name="innerException">
        /// Reference to existing exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param>
        ///  <param name="innerException">Reference to existing exception.</param></summary>
        /// </summary>
        public LicenseManagerLicenseExpiredException(System.String i_message, System.Exception innerException)
            : base(i_message, innerException)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param></summary>
        /// </summary>
        public LicenseManagerLicenseExpiredException(System.String i_message)
            : base(i_message)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <summary>
        ///  <summary>Exception constructor.</summary></summary>
        /// </summary>
        public LicenseManagerLicenseExpiredException()
        {
        }
    }

    /// <summary>
    ///  <summary>
    /// Exception thrown when all the MATLAB Link Network licenses for a feature/count pair are used (i.e. licenseCount set to 0) for the specified feature.
    /// <para>
    /// Requires full .NET Framework.
    /// </para>
    /// </summary>
    /// <summary>
    ///  <summary>Exception thrown when all the MATLAB Link Network licenses for a feature/count pair are used (i.e. licenseCount set to 0) for the specified feature.</summary>
    ///  <block type="thread"><para>Requires full .NET Framework.</para></block></summary>
    /// </summary>
    public class LicenseManagerLicenseInUseException : LicenseManagerNoLicenseAvailableException
    {
        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <param name="innerException">
        /// Reference to existing exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param>
        ///  <param name="innerException">Reference to existing exception.</param></summary>
        /// </summary>
        public LicenseManagerLicenseInUseException(System.String i_message, System.Exception innerException)
            : base(i_message, innerException)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param></summary>
        /// </summary>
        public LicenseManagerLicenseInUseException(System.String i_message)
            : base(i_message)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <summary>
        ///  <summary>Exception constructor.</summary></summary>
        /// </summary>
        public LicenseManagerLicenseInUseException()
        {
        }
    }


    /// <summary>
    ///  <summary>
    /// Exception thrown when the MATLAB Link Network client cannot find necessary files.
    /// <para>
    /// Requires full .NET Framework.
    /// </para>
    /// </summary>
    /// <summary>
    ///  <summary>Exception thrown when the MATLAB Link Network client cannot find necessary files.</summary>
    ///  <block type="thread"><para>Requires full .NET Framework.</para></block></summary>
    /// </summary>
    public class LicenseManagerFileException : LicenseManagerException
    {
        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <param name="innerException">
        /// Reference to existing exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param>
        ///  <param name="innerException">Reference to existing exception.</param></summary>
        /// </summary>
        public LicenseManagerFileException(System.String i_message, System.Exception innerException)
            : base(i_message, innerException)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param></summary>
        /// </summary>
        public LicenseManagerFileException(System.String i_message)
            : base(i_message)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <summary>
        ///  <summary>Exception constructor.</summary></summary>
        /// </summary>
        public LicenseManagerFileException()
        {
        }
    }


    /// <summary>
    ///  <summary>
    /// Exception thrown when the MATLAB Link Network client has a problem reading/writing registry entries. Only encountered on Wintel platform.
    /// <para>
    /// Requires full .NET Framework.
    /// </para>
    /// </summary>
    /// <summary>
    ///  <summary>Exception thrown when the MATLAB Link Network client has a problem reading/writing registry entries. Only encountered on Wintel platform.</summary>
    ///  <block type="thread"><para>Requires full .NET Framework.</para></block></summary>
    /// </summary>
    public class LicenseManagerRegistryException : LicenseManagerException
    {
        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <param name="innerException">
        /// Reference to existing exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param>
        ///  <param name="innerException">Reference to existing exception.</param></summary>
        /// </summary>
        public LicenseManagerRegistryException(System.String i_message, System.Exception innerException)
            : base(i_message, innerException)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param></summary>
        /// </summary>
        public LicenseManagerRegistryException(System.String i_message)
            : base(i_message)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <summary>
        ///  <summary>Exception constructor.</summary></summary>
        /// </summary>
        public LicenseManagerRegistryException()
        {
        }
    }


    /// <summary>
    ///  <summary>
    /// Exception thrown when the custom properties section of the license file is badly formatted. The format is &lt;property name>=&lt;property value>, with each property on a separate line.
    /// <para>
    /// Requires full .NET Framework.
    /// </para>
    /// </summary>
    /// <summary>
    ///  <summary>Exception thrown when the custom properties section of the license file is badly formatted. The format is &lt;property name>=&lt;property value>, with each property on a separate line.</summary>
    ///  <block type="thread"><para>Requires full .NET Framework.</para></block></summary>
    /// </summary>
    public class LicenseManagerCustomPropertyException : LicenseManagerException
    {
        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <param name="innerException">
        /// Reference to existing exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param>
        ///  <param name="innerException">Reference to existing exception.</param></summary>
        /// </summary>
        public LicenseManagerCustomPropertyException(System.String i_message, System.Exception innerException)
            : base(i_message, innerException)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <param name="i_message">
        /// A String containing the description of the exception.
        /// </param>
        /// <summary>
        ///  <summary>Exception constructor.</summary>
        ///  <param name="i_message">A String containing the description of the exception.</param></summary>
        /// </summary>
        public LicenseManagerCustomPropertyException(System.String i_message)
            : base(i_message)
        {
        }

        /// <summary>
        ///  <summary>
        /// Exception constructor.
        /// </summary>
        /// <summary>
        ///  <summary>Exception constructor.</summary></summary>
        /// </summary>
        public LicenseManagerCustomPropertyException()
        {
        }
    }
}
