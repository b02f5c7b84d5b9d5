/*
 * Wraps a borderless TextBox in a one-pixel Border that turns red when the field is required but
 * empty, and restores the default brush otherwise. The border is repainted when the control loads
 * and after every text change. Setting IsRequired alone does not repaint it until one of those
 * events occurs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AutomationModule.Helper.CustomControls;

public sealed class ParameterTextBox : UserControl, IValidOrNot
{
    private readonly Brush _defaultBorderBrush;
    private readonly TextBox _textBox;
    private readonly Border _border;
    private bool _registerToCheck;

    public ParameterTextBox()
    {
        _defaultBorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom(@"#FF979797");
        _textBox = new TextBox
                   {
                       BorderThickness = new Thickness(0.0),
                       VerticalAlignment = VerticalAlignment.Center
                   };
        _textBox.TextChanged += OnTextBoxOnTextChanged;
        Loaded += OnLoaded;

        _border = new Border
                  {
                      BorderThickness = new Thickness(1.0),
                      VerticalAlignment = VerticalAlignment.Center,
                      BorderBrush = _defaultBorderBrush,
                      Child = _textBox,
                      Height = 24.0
                  };
        // AddChild makes the border, with the text box inside it, the control's content.
        AddChild(_border);
    }

    public bool IsRequired
    {
        get => _registerToCheck;

        set => _registerToCheck = value;
    }

    /// <summary>
    /// A required field counts as valid as soon as it holds any character, so whitespace alone
    /// passes. A field that is not required is always valid.
    /// </summary>
    public bool IsValid => !IsRequired || !string.IsNullOrEmpty(_textBox.Text);

    public string Text
    {
        get => _textBox.Text;
        set => _textBox.Text = value;
    }

    private void OnTextBoxOnTextChanged(object sender, TextChangedEventArgs e)
    {
        CheckIsValid();
    }

    private void CheckIsValid()
    {
        _border.BorderBrush = IsValid ? _defaultBorderBrush : Brushes.Red;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        CheckIsValid();
    }
}
