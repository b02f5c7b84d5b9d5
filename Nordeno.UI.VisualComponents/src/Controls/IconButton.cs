using System.Windows.Controls;

namespace Nordeno.UI.VisualComponents.Controls
{
    /// <summary>
    /// A button that shows an icon as its content.
    /// </summary>
    public class IconButton : Button
    {
    }
}
