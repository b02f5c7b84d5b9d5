/*
 * Defines the XML shape of the wizard's input document, whose root element is WizardInput.
 * Nullable settings keep "absent" distinct from an explicit value. ParentWindow and UseFls are
 * read and written through accessor properties that turn a missing value into a concrete default.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Nordeno.Licensing.RegistrationWizard.IO.XML
{
	[XmlRoot("WizardInput")]
	public class Input
	{
        public string ApplicationTitle;

        public string ApplicationVersion;

        public CCKeys CCKeys;

        /// <summary>
        /// Stays null when the element is absent, so a caller can tell "not given" from false.
        /// </summary>
        public bool? EnableFlsOptOut;

        public PluginLicenses[] Licenses;

        public string Locale;

        [DefaultValue(0), XmlElement("ParentWindow")]
        public uint ParentWindowSerializerAccessor { get => ParentWindow == null ? (uint)0 : ParentWindow.Value; set => ParentWindow = value; }

        [XmlIgnore]
        public uint? ParentWindow;

        public Plugin[] Plugins;

        public bool? RequireOnlySingleMainLicense;

        public string WebRequestUrl;
    }

    public class CCKeys
	{
        /// <summary>
        /// Flattens the array, so
        /// &lt;CCKeys&gt;&lt;CCKey&gt;a&lt;/CCKey&gt;&lt;CCKey&gt;b&lt;/CCKey&gt;&lt;/CCKeys&gt;
        /// yields Values ["a","b"].
        /// </summary>
        [XmlElement("CCKey")]
        public string[] Values;
	}

    public class License
    {
        [XmlAttribute("name")]
        public string Name;

        [XmlAttribute("title")]
        public string Title;

        [XmlAttribute("version")]
        public string Version;

        [XmlAttribute("role")]
        public LicenseRole Role;

        [XmlAttribute("expired")]
        public bool Expired;

        [XmlIgnore]
        public bool? UseFls;

        [XmlAttribute("useFls")]
        public bool UseFlsSerializerAccessor { get => UseFls != null ? UseFls.Value : true; set => UseFls = value; }
    }

    public enum LicenseRole
    {
        /// <summary>
        /// Attribute text must match "default" or "main" exactly, or deserialization fails.
        /// </summary>
        [XmlEnum("default")]
        Default,
        [XmlEnum("main")]
        Main
    }

    public class Plugin
    {
        public const string NordenoAldaLor = "747C90D6-4879-4BB8-9422-0C36D3B1F22D";
        public const string FlexeraFlexNetPublisher = "90EAA626-BD3F-4F40-ACE8-77338DD6EE4A";

        public const string Mock = "MOCKMOCK-MOCK-MOCK-MOCK-MOCKMOCKMOCK";
        
        [XmlAttribute("id")]
        public string ID;

        [XmlAttribute("isActive")]
        public bool IsActive;
    }

	public class PluginLicenses
    {
        [XmlAttribute("pluginId")]
        public string PluginID;

        /// <summary>
        /// License elements sit directly under each PluginLicenses element, with no wrapper.
        /// </summary>
        [XmlElement("License")]
        public License[] Licenses;
    }
}
