/*
 * Shows a borderless, draggable modal message window. Its title, text and up to three buttons come
 * from an IMessageDialogBehaviour, and its icon and icon background come from the MessageBoxImage
 * passed to the constructor. The constructor wires dragging, size limits and the optional closing
 * handler, then builds the icon table before filling the controls, because
 * UpdateControlsFromBehaviourObject reads that table. Each visible button runs its behaviour's
 * click action and then closes the window. Callers show the window through ShowDialogToFront or
 * the ICustomDialog interface, and both block until it closes.
 */
using AutomationModule.Helper.Model;
using AutomationModule.Helper.UiSync;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Forms = System.Windows.Forms;

namespace AutomationModule.XamlTools
{
  /// <summary>
  /// Interaction logic for MessageDialog.xaml
  /// </summary>
  public partial class MessageDialog : Window, ICustomDialog
  {
    private Forms.DialogResult userDialogResult;
    public Forms.DialogResult UserDialogResult 
    {
      get 
      {
        return userDialogResult; 
      }
      private set { userDialogResult = value; }
    }

    //Folder where the current assemly (DLL) is
    private static readonly string assemblyFile = typeof(MessageDialog).Assembly.Location;
    /// <summary>
    /// Icon files are resolved relative to this folder, so the images must sit beside the assembly
    /// on disk.
    /// </summary>
    private static readonly string assemblyFolder = Path.GetDirectoryName(assemblyFile);

    /// <summary>
    /// Computed once per process from the primary screen, for example 1000 pixels gives a 900-pixel
    /// cap shared by every dialog.
    /// </summary>
    private static readonly double maxWindowHeight = SystemParameters.FullPrimaryScreenHeight * 0.9;
    private static readonly double maxWindowWidth = SystemParameters.FullPrimaryScreenWidth * 0.9;

    private readonly IMessageDialogBehaviour messageDialogBehaviour;
    /// <summary>
    /// Only Hand, Exclamation, Asterisk and Question have entries, which also covers their aliases
    /// such as Error, Warning and Information; None would make UpdateIcon throw
    /// KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<MessageBoxImage, (Lazy<ImageSource> ImageSource, Brush BackgroundColour)> messageBoxImageProperties;

    public MessageDialog(IMessageDialogBehaviour messageDialogBehaviour, MessageBoxImage messageBoxImage, CancelEventHandler closingAction = null)
    {
      this.messageDialogBehaviour = messageDialogBehaviour;

      InitializeComponent();

      //If the dialog box doensnt have a form border (i.e. the bar at the top we cant actually drag the thing around
      //To fix this, add a mouse down event handler to move the window when the mouse is down (ie. when its being dragged around...lol)
      this.MouseLeftButtonDown += Window_MouseLeftButtonDown;

      //Height/Width resizes itself on line break
      this.MaxHeight = maxWindowHeight;
      this.MaxWidth = maxWindowWidth;

      // Subscribed before any button can close the window, so the handler runs on every close,
      // including those caused by button clicks.
      if (closingAction != null)
      {
        Closing += closingAction;
      }

      // Brushes are converted at once for all four entries, but each bitmap is created only when
      // its Lazy value is first read, so only the selected icon is loaded.
      messageBoxImageProperties = new Dictionary<MessageBoxImage, (Lazy<ImageSource> ImageSource, Brush BackgroundColour)>
            {
                {
                    MessageBoxImage.Hand,
                    (new Lazy<ImageSource>(() => new BitmapImage(new Uri(Path.Combine(assemblyFolder, Images.ERROR)))),(Brush)new BrushConverter().ConvertFrom(BackgroundColours.DARK_RED))
                },
                {
                    MessageBoxImage.Exclamation,
                    (new Lazy<ImageSource>(() => new BitmapImage(new Uri(Path.Combine(assemblyFolder, Images.ERROR)))),(Brush)new BrushConverter().ConvertFrom(BackgroundColours.DARK_YELLOW))
                },
                {
                    MessageBoxImage.Asterisk,
                    (new Lazy<ImageSource>(() => new BitmapImage(new Uri(Path.Combine(assemblyFolder, Images.INFO)))), (Brush)new BrushConverter().ConvertFrom(BackgroundColours.DARK_BLUE))
                },
                {
                    MessageBoxImage.Question,
                    (new Lazy<ImageSource>(() => new BitmapImage(new Uri(Path.Combine(assemblyFolder, Images.QUESTION)))), (Brush)new BrushConverter().ConvertFrom(BackgroundColours.DARK_BLUE))
                }
            };

      UpdateControlsFromBehaviourObject(messageBoxImage);
    }

    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      DragMove();
    }

    private void OnSizeChanged(object sender, EventArgs e)
    {
      var lineCount = Description_TextBox.LineCount;
      // Keeps the height outside the scroll viewer and adds room for each text line: Height 300,
      // ScrollView 200, FontSize 12 and 5 lines give 300 - 200 + 20 + 16 * 5 = 200.
      var newHeight = Height - ScrollView.ActualHeight + 20 + (Description_TextBox.FontSize + 4) * lineCount;
      Height = Math.Min(newHeight, maxWindowHeight);

      var primaryScreenWidth = SystemParameters.FullPrimaryScreenWidth;
      var primaryScreenHeight = SystemParameters.FullPrimaryScreenHeight;
      // Re-centres on the primary screen after each resize, since the window grows or shrinks
      // around its text.
      Left = (primaryScreenWidth / 2) - (Width / 2);
      Top = (primaryScreenHeight / 2) - (Height / 2);
    }

    public void ShowDialogToFront()
    {
      // Topmost keeps the dialog above other windows while ShowDialog blocks.
      Topmost = true;

      this.Focus();
      ShowDialog();
    }

    private void UpdateControlsFromBehaviourObject(MessageBoxImage messageBoxImage)
    {
      Title_Label.Content = messageDialogBehaviour.Title;
      Description_TextBox.Text = messageDialogBehaviour.Description;

      // A click handler is attached only to a button that has a description; a button without one
      // is Hidden rather than Collapsed, so it keeps its layout space.
      if (messageDialogBehaviour.CbuttonDescription != null)
      {
        CButton.Content = messageDialogBehaviour.CbuttonDescription.Value.Description;
        CButton.Click += CButton_Click;
      }
      CButton.Visibility = messageDialogBehaviour.CbuttonDescription != null ? Visibility.Visible : Visibility.Hidden;

      if (messageDialogBehaviour.BbuttonDescription != null)
      {
        BButton.Content = messageDialogBehaviour.BbuttonDescription.Value.Description;
        BButton.Click += BButton_Click;
      }
      BButton.Visibility = messageDialogBehaviour.BbuttonDescription != null ? Visibility.Visible : Visibility.Hidden;

      if (messageDialogBehaviour.AbuttonDescription != null)
      {
        AButton.Content = messageDialogBehaviour.AbuttonDescription.Value.Description;
        AButton.Click += AButton_Click;
      }
      AButton.Visibility = messageDialogBehaviour.AbuttonDescription != null ? Visibility.Visible : Visibility.Hidden;

      UpdateIcon(messageBoxImage);
    }

    private void UpdateIcon(MessageBoxImage messageBoxImage)
    {
      var tuple = messageBoxImageProperties[messageBoxImage];

      Lazy<ImageSource> image = tuple.ImageSource;
      Brush colour = tuple.BackgroundColour;

      Icon_Image.Source = image.Value;
      Icon_DockPanel.Background = colour;
    }

    private void CButton_Click(object sender, RoutedEventArgs e)
    {
      // The behaviour's action runs before Close, so if it throws, the window stays open.
      messageDialogBehaviour.CbuttonDescription.Value.ClickAction();
      Close();
    }

    private void BButton_Click(object sender, RoutedEventArgs e)
    {
      messageDialogBehaviour.BbuttonDescription.Value.ClickAction();
      Close();
    }

    private void AButton_Click(object sender, RoutedEventArgs e)
    {
      messageDialogBehaviour.AbuttonDescription.Value.ClickAction();
      Close();
    }

    /// <summary>
    /// Forwards to Window.ShowDialog without the Topmost and focus steps of ShowDialogToFront.
    /// </summary>
    bool? ICustomDialog.ShowDialog()
    {
      return ShowDialog();
    }
  }
}
