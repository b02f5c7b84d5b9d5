/*
 * A WPF RichTextBox whose File dependency property names an RTF file to display. Setting File, in
 * XAML or in code, fires FileChanged. For a null or empty value FileChanged clears the document;
 * otherwise it replaces the whole document with the file's RTF content. The file stays open only
 * while it loads.
 */
namespace Zendeno.ControlLibrary
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.IO;

    /// <summary>
    /// Follow steps 1a or 1b and then 2 to use this custom control in a XAML file.
    ///
    /// Step 1a) Using this custom control in a XAML file that exists in the current project.
    /// Add this XmlNamespace attribute to the root element of the markup file where it is 
    /// to be used:
    ///
    ///     xmlns:MyNamespace="clr-namespace:Zendeno.ControlLibrary"
    ///
    ///
    /// Step 1b) Using this custom control in a XAML file that exists in a different project.
    /// Add this XmlNamespace attribute to the root element of the markup file where it is 
    /// to be used:
    ///
    ///     xmlns:MyNamespace="clr-namespace:Zendeno.ControlLibrary;assembly=Zendeno.ControlLibrary"
    ///
    /// You will also need to add a project reference from the project where the XAML file lives
    /// to this project and Rebuild to avoid compilation errors:
    ///
    ///     Right click on the target project in the Solution Explorer and
    ///     "Add Reference"->"Projects"->[Browse to and select this project]
    ///
    ///
    /// Step 2)
    /// Go ahead and use your control in the XAML file.
    ///
    ///     <MyNamespace:QuataviaRichTextEdit/>
    ///
    /// </summary>
    public class quataviaRichTextEdit: System.Windows.Controls.RichTextBox
    {
        /// <summary>
        /// Because FileChanged is the change callback, the file loads each time the value actually
        /// changes, but not when the same string is set again.
        /// </summary>
        public static DependencyProperty FileProperty =
    DependencyProperty.Register("File", typeof(string), typeof(quataviaRichTextEdit),
        new PropertyMetadata(
            new PropertyChangedCallback(FileChanged)));

        public string File
        {
            get { return (string)GetValue(FileProperty); }
            set { SetValue(FileProperty, value); }
        }
        
        /// <summary>
        /// FileProperty is registered only on this class, so d is always a quataviaRichTextEdit and
        /// the cast cannot fail.
        /// </summary>
        static void FileChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            quataviaRichTextEdit rtb = (quataviaRichTextEdit)d;
            FlowDocument doc = rtb.Document;
            string filename = (string)e.NewValue;
            // A null or empty name clears all blocks instead of opening a file.
            if (string.IsNullOrEmpty(filename))
            {
                doc.Blocks.Clear();
                return;
            }
            // Relative paths resolve against the process's current directory. A missing or
            // unreadable file throws out of this callback and so out of the setter.
            using (FileStream fs = System.IO.File.OpenRead(filename))
            {
                // The range spans the entire document, so Load replaces all existing content
                // instead of inserting at the caret.
                TextRange doc1 = new TextRange(doc.ContentStart, doc.ContentEnd);
                doc1.Load(fs, DataFormats.Rtf);
            }
        }
    }
}
