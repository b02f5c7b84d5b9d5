/*
 * Selects and applies the installer's UI language and finds culture-specific copies of files next
 * to the executing assembly. ShowLanguageSelectionDialog offers the assembly's languages and
 * returns the chosen culture. ActivateLanguage sets that culture on the current thread and as the
 * default language of WPF elements. LocateFile then uses the current UI culture to pick a file:
 * first the UI culture's folder, then the neutral resources language's folder, then the assembly
 * folder itself.
 */
#region using
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using Bootstrapper.ViewModel;
using Action = System.Action;
#endregion

namespace Bootstrapper
{
    /// <summary>
    /// Helper methods that are related to multi-language capabilities.
    /// </summary>
    public static class Localization
    {
        /// <summary>
        /// Only the first NeutralResourcesLanguageAttribute is read. An assembly without one yields
        /// InvariantCulture, which LocateFile treats as having no neutral language folder.
        /// </summary>
        public static CultureInfo GetCultureOfNeutralResources(Assembly assembly)
        {
            var attributes = assembly.GetCustomAttributes(typeof(NeutralResourcesLanguageAttribute), true);

            var attribute = attributes.FirstOrDefault();
            if (attribute == null)
            {
                return CultureInfo.InvariantCulture;
            }

            return CultureInfo.GetCultureInfo(((NeutralResourcesLanguageAttribute)attribute).CultureName);
        }

        /// <summary>
        /// Locates the specified file. Checks first if particular localizations of the requested
        /// file are found and prefers them in this case.
        /// </summary>
        /// <param name="relativePath">The relative path of the desired file.</param>
        /// <returns>An absolute path that may point to a particular localization of the requested file.</returns>
        public static string LocateFile(string relativePath)
        {
            // Paths are relative to the folder that contains this assembly, not to the current
            // directory.
            var referencedAssembly = Assembly.GetExecutingAssembly();
            var assemblyDirectory = Path.GetDirectoryName(referencedAssembly.Location);
            var currentCulture = Thread.CurrentThread.CurrentUICulture;

            // check {CurrentCulture}/relativePath
            if (!currentCulture.Equals(CultureInfo.InvariantCulture))
            {
                // With UI culture de-DE, neutral language en-US and relativePath "License.rtf",
                // the order is dir\de-DE\License.rtf, then dir\en-US\License.rtf, then
                // dir\License.rtf. Only the full culture name is tried, never a parent culture
                // such as "de".
                var currentPath = Path.Combine(assemblyDirectory, currentCulture.Name, relativePath);
                if (File.Exists(currentPath))
                {
                    return currentPath;
                }
            }

            // check {NeutralLanguage}/relativePath
            var neutralLanguage = GetCultureOfNeutralResources(referencedAssembly);
            // This step is skipped when the neutral language equals the current culture, because
            // that folder was already checked. The final fallback path is returned without
            // checking that it exists.
            if (!neutralLanguage.Equals(CultureInfo.InvariantCulture)
                && !neutralLanguage.Equals(currentCulture))
            {
                var path = Path.Combine(assemblyDirectory, neutralLanguage.Name, relativePath);
                if (File.Exists(path))
                {
                    return path;
                }
            }

            // fallback: relativePath
            return Path.Combine(assemblyDirectory, relativePath);
        }

        /// <summary>
        /// Activates the the language of the application.
        /// </summary>
        /// <param name="culture">The culture to activate.</param>
        public static void ActivateLanguage(CultureInfo culture)
        {
            // Only the calling thread's culture and UI culture change; other threads keep theirs.
            var thread = Thread.CurrentThread;
            thread.CurrentCulture = culture;
            thread.CurrentUICulture = culture;
            // Overriding the default of LanguageProperty makes WPF elements without an explicit
            // Language use this culture instead of en-US. WPF throws when metadata for
            // FrameworkElement is overridden a second time, so this method can succeed only once
            // per process.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(culture.IetfLanguageTag)));
        }

        /// <summary>
        /// Gets the current language of the application.
        /// </summary>
        /// <value>The current language.</value>
        public static CultureInfo CurrentLanguage
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
        }

        /// <summary>
        /// Shows the language selection dialog to the user. The language selection dialog is not displayed
        /// if there is just one language (or none) avaliable. If the dialog appeared and the user clicked
        /// cancel <c>null</c> is returned.
        /// </summary>
        /// <param name="windowTitle">The window title of the language selection dialog (will probably be localizable only using a string literal).</param>
        /// <returns>The selected culture info or <c>null</c> if the dialog was cancelled.</returns>
        public static CultureInfo ShowLanguageSelectionDialog(string windowTitle)
        {
            // Only when exactly one language is available does the method skip the dialog and
            // return that language's culture directly.
            var languageSelection = LanguageSelection.CreateFromAssemblyLanguages(Assembly.GetExecutingAssembly());

            // don't show the dialog if it is dispensable
            if (languageSelection.Languages.Count() == 1)
                return languageSelection.Language.Culture;

            languageSelection.Title = windowTitle;
            var selectLanguageDialog = new LanguageSelectionWindow();
            selectLanguageDialog.DataContext = languageSelection;

            // Continue sets DialogResult to true and Exit sets it to false, so ShowDialog returns
            // true only after Continue; any other close returns null.
            languageSelection.ContinueExecuted += () =>
                {
                    selectLanguageDialog.DialogResult = true;
                    selectLanguageDialog.Close();
                };
            languageSelection.ExitExecuted += () =>
            {
                selectLanguageDialog.DialogResult = false;
                selectLanguageDialog.Close();
            };
            // show dialog and return selected language if the user did NOT cancel the selection
            return selectLanguageDialog.ShowDialog() == true ? languageSelection.Language.Culture : null;
        }
    }
}
