/*
 * Wraps a native build platform owned by its database; valid until the database is disposed.
 */
  namespace FakePlugin.AM
  {
    public unsafe class Platform
    {
      internal Platform(DalraRa.Platform* platform)
      {
        mp_platform = platform;
      }

      public int GetNumParts()
      {
        return DalraRa.Platform.GetNumParts(mp_platform);
      }

      public Part GetPart(int index)
      {
        return new Part(DalraRa.Platform.GetPart(mp_platform, index));
      }

      internal DalraRa.Platform* GetUnmanagedPlatform()
      {
        return mp_platform;
      }

      DalraRa.Platform* mp_platform;
    }
  }
