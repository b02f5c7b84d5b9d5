/*
 * Wraps an owned pointer to a native database. The count queries pass that pointer to static
 * native functions. Disposal destroys the native object, frees its memory and nulls the pointer.
 * The raw pointer given out by GetUnmanagedDatabase and GenerateExternalProperties is only valid
 * until this object is disposed.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

  namespace FakePlugin.AM
  {
    public unsafe class Database : IDisposable
    {
      /// <summary>
      /// Takes ownership of db, which DoDispose later destroys and frees.
      /// </summary>
      internal Database(DalraRa.Database* db)
      {
        mp_database = db;
      }

      public Database() : this(DalraRa.Database.Create())
      {
      }

      public void LoadFile(string path)
      {
        DalraRa.Database.LoadFile(mp_database, path);
        GC.KeepAlive(this);
      }

      public void SaveFile(string path)
      {
        DalraRa.Database.SaveFile(mp_database, path);
        GC.KeepAlive(this);
      }

      public Assembly GetAssembly(int index)
      {
        Assembly result = new Assembly(DalraRa.Database.GetAssembly(mp_database, index));
        GC.KeepAlive(this);
        return result;
      }

      public Platform GetPlatform(int index)
      {
        Platform result = new Platform(DalraRa.Database.GetPlatform(mp_database, index));
        GC.KeepAlive(this);
        return result;
      }

      public Part GetUniquePart(int index)
      {
        Part result = new Part(DalraRa.Database.GetUniquePart(mp_database, index));
        GC.KeepAlive(this);
        return result;
      }

      public void Dispose()
      {
        Dispose(true);
        GC.SuppressFinalize(this);
      }

      [HandleProcessCorruptedStateExceptions]
      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
        // Both branches release the native memory, because unmanaged memory is never reclaimed by
        // the collector.
        if (disposing)
        {
          DoDispose();
          GC.SuppressFinalize(this);
        }
        else
        {
          DoDispose();
        }
      }

      public int GetNumAssemblies()
      {
        int result = DalraRa.Database.GetNumAssemblies(mp_database);
        // Keeps this object reachable until the native call returns, so it cannot be collected and
        // its pointer freed mid-call.
        GC.KeepAlive(this);
        return result;
      }

      public int GetNumUniqueParts()
      {
        int result = DalraRa.Database.GetNumUniqueParts(mp_database);
        GC.KeepAlive(this);
        return result;
      }

      public int GetNumPlatforms()
      {
        int result = DalraRa.Database.GetNumPlatforms(mp_database);
        GC.KeepAlive(this);
        return result;
      }

      public DalraRa.Database* GetUnmanagedDatabase()
      {
        return mp_database;
      }

      public DatabaseExternalProperties GenerateExternalProperties()
      {
        return new DatabaseExternalProperties(mp_database);
      }

      void MakeSureNotDisposed()
      {
        if (mp_database == null)
        {
          throw new ObjectDisposedException("Database");
        }
      }

      void DoDispose()
      {
        DalraRa.Database* db = mp_database;
        // The null check, together with the reset below, makes every disposal after the first do
        // nothing.
        if (db != null)
        {
          // The native object is destroyed before its memory is released.
          DalraRa.Database.Destroy(db);
          NativeMethods.Delete(db, 112UL);
        }
        mp_database = null;
        GC.KeepAlive(this);
      }

      DalraRa.Database* mp_database;
    }
  }
