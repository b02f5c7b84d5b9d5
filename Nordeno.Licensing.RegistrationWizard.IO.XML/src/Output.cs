/*
 * Defines the XML shape of the wizard's result document, whose root element is WizardOutput. It
 * lists the chosen plugin, keys, licenses and any error, and omits the optional expiration flag
 * when it is unset.
 */
using System.Xml.Serialization;

namespace Nordeno.Licensing.RegistrationWizard.IO.XML
{
    [XmlRoot("WizardOutput")]
    public class Output
	{
        public string ActivePlugin;

        public CCKeys CCKeys;
        public OutputLicenses Licenses;

        public bool? SuppressLicenseExpiration;

        public string Error;

        /// <summary>
        /// XmlSerializer calls this by naming convention, and skips the element when it returns
        /// false.
        /// </summary>
        public bool ShouldSerializeSuppressLicenseExpiration()
        {
            return SuppressLicenseExpiration != null;
        }
    }

    public class OutputLicenses
    {
        [XmlElement("License")]
        public OutputLicense[] Licenses;
    }

    public class OutputLicense
    {
        [XmlAttribute("name")]
        public string Name;

        [XmlAttribute("version")]
        public string Version;

        [XmlAttribute("useFls")]
        public bool UseFls;
    }
}
