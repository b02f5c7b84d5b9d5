/*
 * Turns the XML input file into the wizard's Configuration. ReadFromFile deserializes the file and
 * rejects input that breaks the structural rules with ArgumentException. It then maps plug-ins,
 * their licences, identification codes, properties and options into the configuration types.
 * Plug-in IDs and licence roles go through the private converters, which throw on unknown values
 * and so fail the whole read.
 */
using System;
using System.Linq;
using IReaderInput = Nordeno.Licensing.RegistrationWizard.IO.XML.Input;

namespace Nordeno.Licensing.RegistrationWizard.IO
{
    internal static class Reader
    {
        public static Configuration ReadFromFile(string filePath)
        {
            IReaderInput input = XML.Deserializer.DeserializeFromFile<IReaderInput>(filePath);
            // The rules are checked in order: at least one plug-in; every plug-in has a licences
            // section with its ID; every section has at least one licence; exactly one plug-in is
            // active. A missing array counts as empty through the ?? 0 fallbacks.
            if ((input.Plugins?.Length ?? 0) == 0)
            {
                throw new ArgumentException("No plugins specified, at least one plugin expected");
            }

            if (input.Plugins.Any(p => (input.Licenses?.Count(l => l.PluginID == p.ID) ?? 0) == 0))
            {
                throw new ArgumentException("At least one PluginLicenses section per plugin required");
            }

            if (input.Licenses.Any(l => (l.Licenses?.Length ?? 0) == 0))
            {
                throw new ArgumentException("At least one License required per PluginLicenses section");
            }

            if (input.Plugins.Count(p => p.IsActive) != 1)
            {
                throw new ArgumentException("Exactly one plugin should be active.");
            }

            // Default is the converted ID of the single active plug-in. Each plug-in takes its
            // licences from the section with its ID, and Single throws if there are two such
            // sections. A licence without UseFls defaults to floating use. Identification codes go
            // only to the plug-in converted to "AldaLor", and only when CCKeys exists. Both option
            // flags default to false.
            return new Configuration
            {
                Application = new Application
                {
                    Title = input.ApplicationTitle,
                    Version = input.ApplicationVersion,
                    WindowHandle = input.ParentWindow
                },
                Plugins = new Plugins
                {
                    Default = input.Plugins.Where(p => p.IsActive).Select(p => ConvertPluginID(p.ID)).First(),
                    Available = input.Plugins.Select(p => new Plugin
                    {
                        ID = ConvertPluginID(p.ID),
                        Licenses = input.Licenses.Single(l => l.PluginID == p.ID).Licenses.Select(l => new License
                        {
                            ID = l.Name,
                            DisplayName = l.Title,
                            Expired = l.Expired,
                            Version = l.Version,
                            Role = ConvertLicenseRole(l.Role),
                            UseFloatingLicense = l.UseFls ?? true
                        }).ToArray(),
                        IdentificationCodes = input.CCKeys != null && ConvertPluginID(p.ID) == "AldaLor" ? input.CCKeys.Values : null,
                        Properties = ConvertPluginProperties(p.ID, input)
                    }).ToArray()
                },
                Options = new Options
                {
                    EnableFLSOptOut = input.EnableFlsOptOut ?? false,
                    Locale = input.Locale,
                    RequireOnlySingleMainLicense = input.RequireOnlySingleMainLicense ?? false
                }
            };
        }

        /// <summary>
        /// Maps the two recognised plug-in IDs to names and throws for any other ID.
        /// </summary>
        private static string ConvertPluginID(string id)
        {
            if(id == "90EAA626-BD3F-4F40-ACE8-77338DD6EE4A")
            {
                return "FlexNetPublisher";
            }

            if(id == "747C90D6-4879-4BB8-9422-0C36D3B1F22D")
            {
                return "AldaLor";
            }

            throw new ArgumentException($"Plugin ID '{id}' is not supported");
        }

        /// <summary>
        /// Only the plug-in whose ID converts to "AldaLor" gets OnlineActivationURL, taken from the
        /// input's WebRequestUrl; every other plug-in gets an empty property set.
        /// </summary>
        private static Properties ConvertPluginProperties(string pluginID, IReaderInput input)
        {
            if(pluginID == "747C90D6-4879-4BB8-9422-0C36D3B1F22D")
            {
                return Properties.Create(("OnlineActivationURL", input.WebRequestUrl));
            }

            return Properties.Create();
        }

        private static LicenseRole ConvertLicenseRole(XML.LicenseRole role)
        {
            switch(role)
            {
                case XML.LicenseRole.Default: return LicenseRole.Default;
                case XML.LicenseRole.Main: return LicenseRole.Main;
                default: throw new ArgumentException($"License role '{role}' is not supported");
            }
        }
    }
}
