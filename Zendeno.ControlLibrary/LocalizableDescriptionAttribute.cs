/*
 * Description attribute whose constructor text serves as a resource key: on the first read of
 * Description it reflects the static ResourceManager and Culture properties of the given resources
 * type, looks the key up and caches the result in DescriptionValue.
 */
namespace Zendeno.ControlLibrary {
  using System;
  using System.Globalization;
  using System.Reflection;
  using System.Resources;
  using System.ComponentModel;

  [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
  public sealed class LocalizableDescriptionAttribute : DescriptionAttribute {
    #region Fields

    private readonly Type _resourcesType;
    private Boolean _isLocalized;

    #endregion

    /// <summary>initializes a new instance of the LocalizableDescriptionAttribute class.</summary>
    /// <param name="description">description of the resource.</param>
    /// <param name="resourcesType">resources type</param>
    public LocalizableDescriptionAttribute(string description, Type resourcesType)
        : base(description) {
      this._resourcesType = resourcesType;
    }

    public override String Description {
      get {
        if (!this._isLocalized) {
          var resourceManager = this._resourcesType.InvokeMember(
              "ResourceManager",
              BindingFlags.Static
              | BindingFlags.Public
              | BindingFlags.NonPublic
              | BindingFlags.GetProperty,
              null, null, new object[] { }) as ResourceManager;


          var resourceCulture = this._resourcesType.InvokeMember(
              "Culture",
              BindingFlags.Static
              | BindingFlags.Public
              | BindingFlags.NonPublic
              | BindingFlags.GetProperty,
              null, null, new object[] { }) as CultureInfo;


          // The flag is set after both reflection calls, so if either throws, the next read tries
          // again; once set, later reads skip the lookup.
          this._isLocalized = true;
          if (resourceManager != null) {
            // A null culture makes GetString use the current UI culture; a key with no resource
            // yields null, which is then cached and returned.
            this.DescriptionValue = resourceManager.GetString(this.DescriptionValue, resourceCulture);
          }
        }
        return this.DescriptionValue;
      }
    }
  }
}
