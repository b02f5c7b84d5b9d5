/*
 * Defines attached dependency properties that any DependencyObject can carry, each with a static
 * Set and Get accessor pair that throws ArgumentNullException for a null object. Two Boolean flags
 * default to true, so a column that never sets them counts as shown in and editable from the
 * header context menu. The double-click command is registered as inheriting, while the item
 * context menu and its data context are plain object-typed values defaulting to null. The
 * accessors only store and return values on the given object.
 */
namespace Zendeno.ControlLibrary {
  using System;
  using System.Windows;
  using System.Windows.Input;
  using System.ComponentModel;

  /// <summary>
  /// The Description attribute text is metadata for designers and tools; it does not change how any
  /// property behaves.
  /// </summary>
  [Description("Adds additonal properties to any Control")]
  public static class AdditionalProperties {
    #region DataGrid

    /// <summary>ShowInContextMenu. If set to false on a DataGridColumn, it will not appear in the contextmenu of the header</summary>
    [Description("ShowInContextMenu. If set to false on a DataGridColumn, it will not appear in the contextmenu of the header")]
    public static readonly DependencyProperty ShowInContextMenuProperty
        = DependencyProperty.RegisterAttached(
            "ShowInContextMenu",
            typeof(Boolean),
            typeof(AdditionalProperties),
            new PropertyMetadata(true));

    /// <summary>
    /// Stores the flag on the given object itself, so each column or element keeps its own value
    /// independent of the others.
    /// </summary>
    public static void SetShowInContextMenu(DependencyObject obj, Boolean show) {
      if (obj == null) {
        throw new ArgumentNullException("obj");
      }

      obj.SetValue(ShowInContextMenuProperty, show);
    }

    public static Boolean GetShowInContextMenu(DependencyObject obj) {
      if (obj == null) {
        throw new ArgumentNullException("obj");
      }

      // The property is registered as Boolean with a default of true, so an object that never had
      // the value set yields true here, not false.
      return Convert.ToBoolean(obj.GetValue(ShowInContextMenuProperty));
    }

    /// <summary> EnableInContextMenu. If set to false on a DataGridColumn, it will not be editable in the DataGrid's contextmenu</summary>
    [Description("EnableInContextMenu. If set to false on a DataGridColumn, it will not be editable in the DataGrid's contextmenu")]
    public static readonly DependencyProperty EnableInContextMenuProperty =
        DependencyProperty.RegisterAttached(
            "EnableInContextMenu",
            typeof(Boolean),
            typeof(AdditionalProperties),
            new PropertyMetadata(true));

    /// <summary>
    /// Setting false only records the flag; an object without the flag keeps the registered default
    /// of true.
    /// </summary>
    public static void SetEnableInContextMenu(DependencyObject obj, Boolean enable) {
      if (obj == null) {
        throw new ArgumentNullException("obj");
      }

      obj.SetValue(EnableInContextMenuProperty, enable);
    }

    public static Boolean GetEnableInContextMenu(DependencyObject obj) {
      if (obj == null) {
        throw new ArgumentNullException("obj");
      }

      // As with ShowInContextMenu, an unset object returns the default true.
      return Convert.ToBoolean(obj.GetValue(EnableInContextMenuProperty));
    }

    #endregion

    /// <summary>ItemDoubleClickCommand. If set on a quataviaDataGrid or quataviaListView with default template, this command will be raised when doubleclicking on of the items in that itemscontrol. </summary>
    [Description("ItemDoubleClickCommand. If set on a quataviaDataGrid or quataviaListView with default template, this command will be raised when doubleclicking on of the items in that itemscontrol.")]
    public static readonly DependencyProperty ItemDoubleClickCommandProperty =
      DependencyProperty.RegisterAttached("ItemDoubleClickCommand",
      typeof(ICommand),
      typeof(AdditionalProperties),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

    /// <summary>
    /// Because the property inherits, setting the command on a container makes it visible to every
    /// element below it in the element tree unless one of them sets its own value.
    /// </summary>
    public static void SetItemDoubleClickCommand(DependencyObject obj, ICommand icommand) {
      if (obj == null) {
        throw new ArgumentNullException("obj");
      }

      obj.SetValue(ItemDoubleClickCommandProperty, icommand);
    }

    public static ICommand GetItemDoubleClickCommand(DependencyObject obj) {
      if (obj == null) {
        throw new ArgumentNullException("obj");
      }
      // Returns the locally set or inherited command; with nothing set anywhere up the tree this
      // is the default null, so callers must handle a null command.
      return obj.GetValue(ItemDoubleClickCommandProperty) as ICommand;
    }



    /// <summary>
    /// Typed as object, so any value can be stored here with no type check; the default is null and
    /// the value does not inherit.
    /// </summary>
    public static readonly DependencyProperty ItemContextMenuProperty =
      DependencyProperty.RegisterAttached("ItemContextMenu",
      typeof(object), typeof(AdditionalProperties),
      new UIPropertyMetadata(null));

    public static void SetItemContextMenu(DependencyObject obj, object contextmenu) {
      if (obj == null) {
        throw new ArgumentNullException("obj");
      }
      obj.SetValue(ItemContextMenuProperty, contextmenu);
    }

    /// <summary>
    /// Returns whatever object was stored, uncast, or null when unset.
    /// </summary>
    public static object GetItemContextMenu(DependencyObject obj) {
      if (obj == null) {
        throw new ArgumentNullException("obj");
      }
      return obj.GetValue(ItemContextMenuProperty);
    }

    /// <summary>
    /// Kept separate from ItemContextMenu: setting one never changes the other, so both may need to
    /// be set on the same object.
    /// </summary>
    public static readonly DependencyProperty ItemContextMenuDataContextProperty =
      DependencyProperty.RegisterAttached("ItemContextMenuDataContext",
      typeof(object), typeof(AdditionalProperties),
      new UIPropertyMetadata(null));

    public static void SetItemContextMenuDataContext(DependencyObject obj, object contextmenu) {
      if (obj == null) {
        throw new ArgumentNullException("obj");
      }
      obj.SetValue(ItemContextMenuDataContextProperty, contextmenu);
    }

    /// <summary>
    /// Returns the stored data context or null when none was set on this object.
    /// </summary>
    public static object GetItemContextMenuDataContext(DependencyObject obj) {
      if (obj == null) {
        throw new ArgumentNullException("obj");
      }
      return obj.GetValue(ItemContextMenuDataContextProperty);
    }
  }
}
