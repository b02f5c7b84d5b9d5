/*
 * Builds the list of languages the setup can offer and preselects one. The list is the assembly's
 * neutral resource language plus each culture whose satellite resource assembly sits in a folder
 * named after that culture next to the assembly. The preselection matches the current UI culture's
 * two-letter language code and otherwise falls back to the first entry. Continue and Exit only
 * raise their matching events, so the owner decides what each choice does.
 */
namespace Bootstrapper.ViewModel
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Reflection;

  /// <summary>The languages that the setup offers, the one chosen, and Continue or Exit.</summary>
  public sealed class LanguageSelection : ViewModelBase
  {
    public sealed class Entry
    {
      public CultureInfo Culture { get; set; }

      public override string ToString()
      {
        return this.Culture.NativeName;
      }
    }

    public LanguageSelection(IEnumerable<Entry> languages)
    {
      this.Languages = languages.ToList();
      // Matching on the two-letter code lets a de-AT user land on a de-DE entry; First() throws if
      // the list is empty.
      this.Language = this.Languages.FirstOrDefault(l => l.Culture.TwoLetterISOLanguageName == CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) ?? this.Languages.First();
      this.Continue = new RelayCommand(_ => { if (this.ContinueExecuted != null) this.ContinueExecuted(); });
      this.Exit = new RelayCommand(_ => { if (this.ExitExecuted != null) this.ExitExecuted(); });
    }

    /// <summary>
    /// The neutral language of the assembly, and each language that it has satellite resources for.
    /// </summary>
    public static LanguageSelection CreateFromAssemblyLanguages(Assembly assembly)
    {
      var neutral = assembly.GetCustomAttribute<System.Resources.NeutralResourcesLanguageAttribute>();
      var folder = Path.GetDirectoryName(assembly.Location);
      var satellite = Path.GetFileNameWithoutExtension(assembly.Location) + ".resources.dll";
      // The invariant culture's empty name would make the path point at the main folder itself, so
      // it is skipped.
      var cultures = CultureInfo.GetCultures(CultureTypes.AllCultures)
        .Where(c => c.Name.Length != 0 && File.Exists(Path.Combine(folder, c.Name, satellite)));
      if (neutral != null)
      {
        // The neutral language goes first, so it is the fallback when no entry matches the UI
        // culture.
        cultures = new[] { new CultureInfo(neutral.CultureName) }.Concat(cultures);
      }

      return new LanguageSelection(cultures.Select(c => new Entry { Culture = c }).ToArray());
    }

    public IEnumerable<Entry> Languages { get; private set; }

    public Entry Language { get; set; }

    public string Title { get; set; }

    public System.Windows.Input.ICommand Continue { get; private set; }

    public System.Windows.Input.ICommand Exit { get; private set; }

    public event System.Action ContinueExecuted;

    public event System.Action ExitExecuted;
  }
}
