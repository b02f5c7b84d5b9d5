using System;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.IO;
using System.Globalization;

namespace Bootstrapper
{
    /// <summary>
    /// Data exchange model for the configuration file
    /// </summary>
    public class BootstrapperAppData
    {
        protected BootstrapperAppData() { }

        /// <summary>
        /// Loads configuration file from the executing folder
        /// </summary>
        /// <returns></returns>
        public static BootstrapperAppData Load()
        {
            const string fileName = "BootstrapperApplicationData.xml";

            string path = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName);

            // Load document
            var document = new XmlDocument();
            document.LoadXml(File.ReadAllText(path));

            var data = new BootstrapperAppData();
            var elements = document.GetElementsByTagName("WixPackageProperties");

            data.Packages = new Package[elements.Count];

            for (int i = 0; i != elements.Count; ++i)
            {
                data.Packages[i] = new Package
                {
                    Id = elements[i].Attributes["Package"].Value,
                    DisplayName = elements[i].Attributes["DisplayName"]?.Value,
                    Vital = elements[i].Attributes["Vital"].Value == "yes"
                };
            }

            return data;
        }

        /// <summary>
        /// Provides access to all defined packages
        /// </summary>
        public Package[] Packages { get; protected set; }

        /// <summary>
        /// Gets package by its identifier. Throws exception if not found
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Package GetPackageById(string id)
        {
            foreach (var package in Packages)
            {
                if (String.CompareOrdinal(package.Id, id) == 0)
                    return package;
            }

            throw new ArgumentException(
                String.Format(CultureInfo.CurrentCulture, "No package '{0}' found.", id));
        }

        /// <summary>
        /// Gets title of the installed product
        /// </summary>
        public string ProductTitle
        {
            get { return Packages.Last().DisplayName; }
        }

        /// <summary>
        /// Defines package attributes
        /// </summary>
        public class Package
        {
            public string Id;
            public string DisplayName;
            public bool Vital;
        }
    }
}
