/*
 * Wraps a native part owned by its database; valid until the database is disposed.
 */
  namespace FakePlugin.AM
  {
    public unsafe class Part
    {
      internal Part(DalraRa.Part* part)
      {
        mp_part = part;
      }

      public string Name
      {
        get { return DalraRa.Part.GetName(mp_part); }
        set { DalraRa.Part.SetName(mp_part, value); }
      }

      DalraRa.Part* mp_part;
    }
  }
