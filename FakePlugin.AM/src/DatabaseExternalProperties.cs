/*
 * Releases the native external-properties object in both Dispose paths, and suppresses
 * finalization on the explicit path.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

  namespace FakePlugin.AM
  {
    public unsafe partial class DatabaseExternalProperties : IDisposable
    {
      /// <summary>
      /// Creates the native object from the database pointer; this instance owns it until DoDispose
      /// releases it.
      /// </summary>
      internal DatabaseExternalProperties(DalraRa.Database* db)
      {
        mp_db_ext_properties = DalraRa.DatabaseExternalProperties.Create(db);
      }

      public PlatformExternalProperties GetProperties(Platform platform)
      {
        PlatformExternalProperties result = new PlatformExternalProperties(DalraRa.DatabaseExternalProperties.GetProperties(mp_db_ext_properties, platform.GetUnmanagedPlatform()));
        // Keeps this wrapper reachable until the native call on mp_db_ext_properties has returned.
        GC.KeepAlive(this);
        return result;
      }

      /// <summary>
      /// Calls Destroy and then Delete on the native object and nulls the field, so a second call
      /// does nothing.
      /// </summary>
      void DoDispose()
      {
        DalraRa.DatabaseExternalProperties* properties = mp_db_ext_properties;
        if (properties != null)
        {
          DalraRa.DatabaseExternalProperties.Destroy(properties);
          NativeMethods.Delete(properties, 8UL);
        }
        mp_db_ext_properties = null;
        GC.KeepAlive(this);
      }

      public void Dispose()
      {
        Dispose(true);
        GC.SuppressFinalize(this);
      }

      /// <summary>
      /// The disposing-false path also releases the native object, because DoDispose frees only
      /// native memory and touches no managed objects.
      /// </summary>
      [HandleProcessCorruptedStateExceptions]
      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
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

      /// <summary>
      /// Native object that both Dispose paths release through DoDispose.
      /// </summary>
      DalraRa.DatabaseExternalProperties* mp_db_ext_properties;

    }
  }
