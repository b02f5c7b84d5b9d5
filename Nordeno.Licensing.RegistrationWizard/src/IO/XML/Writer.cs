/*
 * Writes at most one XML output file for the whole run, holding either a licensing summary built
 * from the context or just an error text. Both public methods pass a factory delegate to the
 * private WriteToFile, so the output object is built only when a path is given and nothing has
 * been written yet. A static flag is set after the first successful serialization, so whichever
 * call finishes writing first decides the file's content and all later calls do nothing.
 */
using System;
using System.Linq;
using Nordeno.Licensing.RegistrationWizard.Licensing;

namespace Nordeno.Licensing.RegistrationWizard.IO.XML
{
    internal class Writer
    {
        /// <summary>
        /// Static, so it is shared by every caller in the process; it is set only after
        /// Serializer.SerializeToFile returns.
        /// </summary>
        private static bool _hasOutputBeenWritten = false;

        public static void WriteToFile(string filePath, Nordeno.Licensing.RegistrationWizard.Context context)
        {
            WriteToFile(filePath, () =>
            {
                // SingleOrDefault throws if more than one available plugin has this ID; none
                // yields null.
                IO.Plugin plugin = context.Configuration.Plugins.Available.SingleOrDefault(p => p.ID == "AldaLor");
                if (plugin == null)
                {
                    // Returning null makes WriteToFile skip writing and leave the flag unset, so a
                    // later WriteErrorToFile can still produce a file.
                    return null;
                }

                return new Output()
                {
                    ActivePlugin = ConvertPluginID(context.Licensing.CurrentSystemID),
                    CCKeys = new CCKeys()
                    {
                        Values = plugin.IdentificationCodes ?? new string[0]
                    },
                    Licenses = new OutputLicenses()
                    {
                        Licenses = context.Licensing.Plugin.Modules().Select(m => new OutputLicense()
                        {
                            Name = m.ID,
                            Version = m.Version,
                            UseFls = m.UseFloatingLicense
                        }).ToArray()
                    },
                    SuppressLicenseExpiration = context.Settings.SuppressLicenseExpiration
                };
            });
        }

        private static void WriteToFile(string filePath, Func<Output> createOutput)
        {
            // A blank path or an earlier write ends the call before the factory runs, so the
            // context is not read at all.
            if (string.IsNullOrWhiteSpace(filePath) || _hasOutputBeenWritten)
            {
                return;
            }

            Output output = createOutput();
            if(output == null)
            {
                return;
            }

            Serializer.SerializeToFile(filePath, output);
            _hasOutputBeenWritten = true;
        }

        public static void WriteErrorToFile(string filePath, string error)
        {
            WriteToFile(filePath, () =>
            {
                return new Output()
                {
                    Error = error
                };
            });
        }

        /// <summary>
        /// Maps the two supported system IDs to fixed identifiers; any other ID throws, and the
        /// exception passes out of WriteToFile before the flag is set.
        /// </summary>
        private static string ConvertPluginID(string id)
        {
            if (id == "FlexNetPublisher") { return "90EAA626-BD3F-4F40-ACE8-77338DD6EE4A"; }

            if (id == "AldaLor") { return "747C90D6-4879-4BB8-9422-0C36D3B1F22D"; }

            throw new ArgumentException($"Plugin ID '{id}' is not supported");
        }
    }
}
