/*
 * Wraps a native assembly owned by its database; valid until the database is disposed.
 */
  namespace FakePlugin.AM
  {
    public unsafe class Assembly
    {
      internal Assembly(DalraRa.Assembly* assembly)
      {
        mp_assembly = assembly;
      }

      public bool RemoveComponent(int index)
      {
        return DalraRa.Assembly.RemoveComponent(mp_assembly, index);
      }

      DalraRa.Assembly* mp_assembly;
    }
  }
