/*
 * Attached switches on a TextBlock that, on its first Loaded event, delete inlines typical of the
 * whitespace between XAML elements. Setting Cleanup or RemoveSingleSpaces to true subscribes a
 * one-shot Loaded handler that removes itself before editing the Inlines collection. Setting them
 * back to false does not unsubscribe anything.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Nordeno.UI.VisualComponents.Controls
{
    public class Whitespace
    {
        public static readonly DependencyProperty CleanupProperty =
            DependencyProperty.RegisterAttached("Cleanup", typeof(bool), typeof(Whitespace), new PropertyMetadata(false, OnCleanupChanged));

        /// <summary>
        /// The accessors accept only TextBlock, so XAML can attach these properties only to text
        /// blocks.
        /// </summary>
        public static bool GetCleanup(TextBlock textBlock)
        {
            return (bool)textBlock.GetValue(CleanupProperty);
        }

        public static void SetCleanup(TextBlock textBlock, bool value)
        {
            textBlock.SetValue(CleanupProperty, value);
        }

        public static readonly DependencyProperty RemoveSingleSpacesProperty =
            DependencyProperty.RegisterAttached("RemoveSingleSpaces", typeof(bool), typeof(Whitespace), new PropertyMetadata(false, OnRemoveSingleSpacesChanged));

        public static bool GetRemoveSingleSpaces(TextBlock textBlock)
        {
            return (bool)textBlock.GetValue(RemoveSingleSpacesProperty);
        }

        public static void SetRemoveSingleSpaces(TextBlock textBlock, bool value)
        {
            textBlock.SetValue(RemoveSingleSpacesProperty, value);
        }

        private static void OnCleanupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = d as TextBlock;

            if (textBlock == null)
                return;

            if ((bool)e.NewValue)
                textBlock.Loaded += Cleanup;
        }

        /// <summary>
        /// Drops every inline at an odd index unless it is a LineBreak. Example: [Run 'a', Run ' ',
        /// Run 'b', LineBreak, Run 'c'] has odd entries ' ' and the LineBreak, so only ' ' is
        /// removed, leaving [a, b, LineBreak, c].
        /// </summary>
        private static void Cleanup(object sender, EventArgs args)
        {
            var textBlock = sender as TextBlock;
            textBlock.Loaded -= Cleanup;

            // Indices are taken from a snapshot before any removal, because removing while
            // enumerating would shift the later indices and break the enumeration.
            Inline[] inlinesToDelete = textBlock.Inlines.Where((Inline inline, int index) => index % 2 != 0).ToArray();
            foreach (Inline i in inlinesToDelete.Where(i => (i is LineBreak) == false))
                textBlock.Inlines.Remove(i);
        }

        private static void OnRemoveSingleSpacesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = d as TextBlock;

            if (textBlock == null)
                return;

            if ((bool)e.NewValue)
                textBlock.Loaded += RemoveSingleSpaces;
        }

        private static void RemoveSingleSpaces(object sender, EventArgs args)
        {
            var textBlock = sender as TextBlock;
            textBlock.Loaded -= RemoveSingleSpaces;

            // Only runs whose text is exactly one space are removed; longer runs and other inline
            // types stay.
            Run[] runs = textBlock.Inlines.OfType<Run>().Where(r => r.Text == " ").ToArray();

            foreach (Run r in runs)
                textBlock.Inlines.Remove(r);
        }
    }
}
