/*
 * Wraps the native external properties of one platform, owned by its database.
 */
  namespace FakePlugin.AM
  {
    /// <summary>
    /// Wraps the per-platform pointer handed out by DatabaseExternalProperties.GetProperties.
    /// Nothing here frees it, and both queries pass the property name straight to the native side.
    /// </summary>
    public unsafe class PlatformExternalProperties
    {
      internal PlatformExternalProperties(DalraRa.PlatformExternalProperties* properties)
      {
        mp_properties = properties;
      }

      public bool HasProperty(string name)
      {
        return DalraRa.PlatformExternalProperties.HasProperty(mp_properties, name);
      }

      public bool GetProperty(string name)
      {
        return DalraRa.PlatformExternalProperties.GetProperty(mp_properties, name);
      }

      DalraRa.PlatformExternalProperties* mp_properties;
    }
  }
