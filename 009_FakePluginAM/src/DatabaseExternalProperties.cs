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
      public void Dispose()
      {
        Dispose(true);
        GC.SuppressFinalize(this);
      }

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
