/*
 * Lets the user pick a file or folder through a Windows Forms dialog and shows the chosen path in
 * the Text box, shortened to fit the box's width. OpenClicked picks a save, open or folder dialog
 * from Type and IntendedAsOutput, then writes the result to both Text.Text and the public FullPath
 * field. Setting Text.Text raises TextChanged, which shortens the displayed text with
 * PathTrimmingConvert, so FullPath keeps the full path while the box may show a shortened one.
 * Each text change and the Loaded event recolour the border from IsValid.
 */
using AutomationModule.Helper;
using AutomationModule.Helper.Model;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AutomationModule.UserControls
{
    /// <summary>
    /// Automation Module File Folder Controls.
    /// </summary>
    public partial class FileFolderDialogueControls : UserControl, IFileFolderDialogControl, IValidOrNot
    {
        /// <summary>
        /// Full path for file.
        /// </summary>
        public string FullPath = string.Empty;
        private string _format;
        private SelectionType _type;
        private bool _isRequired;
        private bool _intendedAsOutput;

        /// <summary>
        /// Constructor declaration.
        /// </summary>
        public FileFolderDialogueControls()
        {
            InitializeComponent();
            // Sets a fixed background colour, parsed from an ARGB hex string by BrushConverter.
            this.Background =
              (SolidColorBrush)new BrushConverter().ConvertFrom("#FF292929");
        }

        /// <summary>
        /// File Format declaration.
        /// </summary>
        public string Format
        {
            get
            {
                return _format;
            }
            set
            {
                _format = value;
            }
        }

        /// <summary>
        /// Type declaration.
        /// </summary>
        public SelectionType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        /// <summary>
        /// Is Required declaration.
        /// </summary>
        public bool IsRequired
        {
            get
            {
                return _isRequired;
            }
            set
            {
                _isRequired = value;
            }
        }

        /// <summary>
        /// Output declaration.
        /// </summary>
        public bool IntendedAsOutput
        {
            get
            {
                return _intendedAsOutput;
            }
            set
            {
                _intendedAsOutput = value;
            }
        }

        /// <summary>
        /// Rewrites the box's own text with the shortened form and then refreshes the border
        /// colour, so validity is judged on the displayed text rather than on FullPath.
        /// </summary>
        private void FileFolderTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string trimmedPath = Text.Text;
            int fontSize = 12;
            // ActualWidth is 0 before the first layout pass, so a fixed 187-pixel width is assumed
            // until the real width is known.
            double textSize = Text.ActualWidth == 0 ? 187 : Text.ActualWidth;
            Text.Text = PathTrimmingConvert(trimmedPath, fontSize, textSize);
            ValidColourBorder();
        }

        /// <summary>
        /// Main function to call for setting bord around textbox to red when invalid, and white when valid.
        /// </summary>
        private void ValidColourBorder()
        {
            Text.BorderBrush = IsValid ? Brushes.White : Brushes.Red;
        }

        /// <summary>
        /// Static function to trim the file path. 
        /// </summary>
        /// <param name="path">Obtained path from file folder dialog control.</param>
        /// <param name="fontSize">Value of font size.</param>
        /// <param name="pixelSize">Value of pixels.</param>
        /// <returns>String value to be displayed inside textbox.</returns>
        [SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings", Justification = "Do not want to bother coverting string to URI.")]
        public static string PathTrimmingConvert(string path, int fontSize, double pixelSize)
        {
            string filename, directory;

            const string trimSeparetor = @"\...\";

            // The file name is always kept whole; only the directory part is shortened.
            filename = Path.GetFileName(path);
            directory = Path.GetDirectoryName(path);

            // Width is estimated as half the font size per character, using integer arithmetic: a
            // 30-character path at size 12 gives 30*12/2 = 180 < 187 and is returned unchanged,
            // and an empty path gives 0 and is also returned as is.
            if (path.Length * fontSize / 2 < pixelSize)
            {
                return path;
            }

            bool enoughSpace;
            // With width 187 and font size 12, the combined text must be at most 31 characters
            // (31*6 = 186). For a 10-character file name plus the 5-character separator, the
            // directory is cut down to 16 characters.
            do
            {
                enoughSpace = (directory + trimSeparetor + filename).Length * fontSize / 2 < pixelSize;

                if (!enoughSpace)
                {
                    // Once the directory has been cut to nothing, only the separator and the file
                    // name are returned, even if that still exceeds the width.
                    if (directory.Length < 1)
                    {
                        return trimSeparetor + filename;
                    }
                    else
                    {
                        // Drops one character from the end of the directory on each pass until the
                        // combined text fits.
                        directory = directory.Substring(0, directory.Length - 1);
                    }
                }
            }
            while (!enoughSpace);
            return directory + trimSeparetor + filename;
        }

        /// <summary>
        /// The three checks cannot overlap, because the first two need Type File and the third
        /// needs Type Folder, so at most one dialog opens per click. A cancelled dialog leaves both
        /// Text and FullPath unchanged.
        /// </summary>
        private void OpenClicked(object sender, RoutedEventArgs e)
        {
            if (Type == SelectionType.File && IntendedAsOutput)
            {
                // Format fills both the label and the pattern of the first filter; for example
                // "*.csv" gives "Files (*.csv)|*.csv" followed by an all-files entry.
                System.Windows.Forms.SaveFileDialog fileOutput = new System.Windows.Forms.SaveFileDialog()
                {
                    Filter = "Files (" + Format + ")|" + Format + "|All files (*.*) | *.*"
                };
                if (fileOutput.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Text.Text = fileOutput.FileName;
                    FullPath = fileOutput.FileName;
                }
            }

            if (Type == SelectionType.File && IntendedAsOutput == false)
            {
                System.Windows.Forms.OpenFileDialog fileInput = new System.Windows.Forms.OpenFileDialog()
                {
                    Filter = "Files (" + Format + ")|" + Format + "|All files (*.*) | *.*"
                };
                if (fileInput.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Text.Text = fileInput.FileName;
                    FullPath = fileInput.FileName;
                }
            }

            // For folders IntendedAsOutput is ignored. The browser starts at the previously chosen
            // FullPath.
            if (Type == SelectionType.Folder)
            {
                var folderOutput = new System.Windows.Forms.FolderBrowserDialog
                {
                    SelectedPath = FullPath
                };
                if (folderOutput.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Text.Text = folderOutput.SelectedPath;
                    FullPath = folderOutput.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Property to determine the validity of the control object.
        /// </summary>
        public bool IsValid
        {
            // The displayed text is never empty when the full path is non-empty, because the
            // trimmed form always keeps the separator, so checking the shortened box text still
            // reflects whether something was chosen.
            get { return !IsRequired || !string.IsNullOrEmpty(Text.Text); }
        }

        /// <summary>
        /// Gives the border its initial colour before any text change, so an empty required box
        /// shows red from the start.
        /// </summary>
        private void FileFolderTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            ValidColourBorder();
        }
    }
}
