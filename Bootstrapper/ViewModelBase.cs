namespace Bootstrapper
{
  using System;
  using System.Linq.Expressions;
  using System.Reflection;
  using System.Windows.Input;

  public abstract class ViewModelBase : PropertyNotifyBase
  {
    /// <summary>Gets the name of the property referenced by an expression.</summary>
    /// <param name="propertyExpression">The expression that references the property.</param>
    /// <returns>The property name.</returns>
    private static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
    {
      if (propertyExpression == null)
      {
        throw new ArgumentNullException("propertyExpression");
      }

      var memberExpression = propertyExpression.Body as MemberExpression;
      if (memberExpression == null)
      {
        throw new ArgumentException("Invalid argument.", "propertyExpression");
      }

      var propertyInfo = memberExpression.Member as PropertyInfo;
      if (propertyInfo == null)
      {
        throw new ArgumentException("Argument is not a property.", "propertyExpression");
      }

      return propertyInfo.Name;
    }

    /// <summary>Raises this object's PropertyChanged event. </summary>
    /// <param name="propertyExpression">The expression that references the property that has a new value.</param>
    protected virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
    {
      OnPropertyChanged(GetPropertyName(propertyExpression));
    }

    /// <summary>
    /// Raises a property changed notification for every public property of this view model,
    /// without having to specify the property names for each property,
    /// and lets the commands redetermine whether they can execute.
    /// </summary>
    protected void RaisePropertiesChanged()
    {
      // Fire a PropertyChanged event for every property in this object
      PropertyInfo[] properties = this.GetType().GetProperties();
      foreach (PropertyInfo prop in properties)
      {
        OnPropertyChanged(prop.Name);
      }

      // Force commands to redetermine their availability by calling the RequerySuggested()
      CommandManager.InvalidateRequerySuggested();
    }
  }
}
