/*
 * A checkbox that starts with normal font weight and a background parsed from a fixed hex color
 * string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AutomationModule.Helper.CustomControls;

public class ParameterCheckbox : CheckBox
{
    public ParameterCheckbox()
    {
        FontWeight = FontWeights.Normal;
        Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#4f4f4f");
    }
}
