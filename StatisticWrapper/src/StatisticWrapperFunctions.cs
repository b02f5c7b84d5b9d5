/*
 * Managed helpers behind a native telemetry wrapper: they turn native wide strings into .NET
 * strings, hash user and machine data into an identifier, and send versions, exceptions and
 * feature events through an Application Insights TelemetryClient. The client reaches native code
 * as a GCHandle whose value sits as a 64-bit integer at the start of a TelemetryClientRoot.
 * AllocTelemetryHandle creates that handle with no target, SetTelemetryClient fills it,
 * GetTelemetryClient reads it back for every tracking call, and FreeTelemetryHandle releases it
 * and zeroes the slot. The Track and Flush methods cast the wrapper implementation pointer
 * straight to that root, so the slot must sit at its start.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using statistic_wrapper = Statistic.MicrosoftInsightsWrapper;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility.Implementation;
using TraceValue = Statistic.TraceValue;

internal unsafe partial class StatisticWrapperFunctions
{
    internal static string ManagedStringFromWide(std.WideString* i_string)
    {
        // Copies Length UTF-16 characters from the native buffer. No terminator is looked for, so
        // Length must not exceed the buffer.
        return new string(i_string->Characters, 0, i_string->Length);
    }

    internal static string ComputeUserMachineId(string ip_bios_id)
    {
        // The identifier is the SHA-1 of the lower-cased UTF-8 text of domain plus user name plus
        // BIOS id. For domain "CORP", user "user" and a null BIOS id, the hashed text is
        // "corpuser".
        SHA1CryptoServiceProvider _id = new SHA1CryptoServiceProvider();
        string _str = System.Environment.UserName;
        string _user_identifier;
        string _uncompressed_hardware_identifier;
        _user_identifier = System.Environment.UserDomainName + _str;
        // A null BIOS id is skipped, so the hash then rests on domain and user alone.
        if (ip_bios_id != null)
        {
            _user_identifier += ip_bios_id;
        }
        _uncompressed_hardware_identifier = _user_identifier.ToLower();
        byte[] _bytes_hash = _id.ComputeHash(Encoding.UTF8.GetBytes(_uncompressed_hardware_identifier));
        StringBuilder _compressed_hardware_identifier = new StringBuilder();
        for (int i = 0; i < _bytes_hash.Length; i++)
        {
            // "x2" writes two lowercase hex digits per byte with a leading zero, so 10 becomes
            // "0a" and the 20-byte hash always gives 40 characters.
            _compressed_hardware_identifier.Append(_bytes_hash[i].ToString("x2"));
        }
        return _compressed_hardware_identifier.ToString();
    }

    internal static void SetServiceVersion(statistic_wrapper.MicrosoftInsightsWrapperImpl* _this, std.WideString* i_version_message)
    {
        ComponentContext _context =
        GetTelemetryClient((msclr.TelemetryClientRoot*)_this).Context.Component;
        string version_string;
        version_string = ManagedStringFromWide(i_version_message);
        // Sets the version on the shared client's component context, so later telemetry from this
        // client carries it.
        _context.Version = version_string;
    }

    internal static void FlushTelemetry(statistic_wrapper.MicrosoftInsightsWrapperImpl* _this)
    {
        GetTelemetryClient((msclr.TelemetryClientRoot*)_this).Flush();
    }

    internal static void TrackExceptionMessage(statistic_wrapper.MicrosoftInsightsWrapperImpl* _this, std.WideString* i_track_message)
    {
        // The exception is created but never thrown, so it carries only the message and no stack
        // trace.
        ExceptionTelemetry _source = new ExceptionTelemetry(new System.Exception(ManagedStringFromWide(i_track_message)));
        GetTelemetryClient((msclr.TelemetryClientRoot*)_this).TrackException(_source);
    }

    internal static void TrackFeatureEvent(statistic_wrapper.MicrosoftInsightsWrapperImpl* _this, std.WideString* i_feature, std.WideString* i_sub_feature)
    {
        EventTelemetry _operation = new EventTelemetry();
        _operation.Name = ManagedStringFromWide(i_feature);
        _operation.Properties.Add("SubFeature", ManagedStringFromWide(i_sub_feature));
        GetTelemetryClient((msclr.TelemetryClientRoot*)_this).TrackEvent(_operation);
    }

    internal static void TrackFeatureValueEvent(statistic_wrapper.MicrosoftInsightsWrapperImpl* _this, std.WideString* i_feature, std.WideString* i_sub_feature, std.WideString* i_value_name, int i_value)
    {
        EventTelemetry _operation = new EventTelemetry();
        _operation.Name = ManagedStringFromWide(i_feature);
        _operation.Properties.Add("SubFeature", ManagedStringFromWide(i_sub_feature));
        // Properties is a string dictionary, so a value name of "SubFeature" collides with the key
        // added above and Add throws ArgumentException. The number is stored as text.
        _operation.Properties.Add(ManagedStringFromWide(i_value_name), i_value.ToString());

        GetTelemetryClient((msclr.TelemetryClientRoot*)_this).TrackEvent(_operation);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetIsAvailable(statistic_wrapper* _this)
    {
        // Reads the wrapper's first byte as the availability flag, with zero meaning false and any
        // other value true. SetIsAvailable writes the same byte.
        return *(byte*)_this != 0;
    }

    internal static void SetIsAvailable(statistic_wrapper* _this, [MarshalAs(UnmanagedType.U1)] bool i_available)
    {
        *(bool*)_this = i_available;
    }

    internal static TraceValue* GetTraceValuePtr(std.TraceValueChunk* _chunk)
    {
        return *(TraceValue**)_chunk;
    }

    [SecuritySafeCritical]
    internal static TelemetryClient GetTelemetryClient(msclr.TelemetryClientRoot* _context)
    {
        // After FreeTelemetryHandle the slot holds zero, and GCHandle.FromIntPtr throws
        // InvalidOperationException on zero. No tracking call may therefore follow a free until
        // the handle is allocated again.
        GCHandle _handle = GCHandle.FromIntPtr(new IntPtr(*(long*)_context));
        return (TelemetryClient)_handle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [SecurityCritical]
    internal static msclr.TelemetryClientRoot* SetTelemetryClient(msclr.TelemetryClientRoot* _context, TelemetryClient t)
    {
        GCHandle _handle = GCHandle.FromIntPtr(new IntPtr(*(long*)_context));
        // Replaces the target of the existing handle instead of allocating a new one, so
        // AllocTelemetryHandle must have run first.
        _handle.Target = t;
        return _context;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeTelemetryHandle(msclr.TelemetryClientRoot* _context)
    {
        GCHandle _handle = GCHandle.FromIntPtr(new IntPtr(*(long*)_context));
        // Zeroing the slot after Free means a second free or a later read meets zero and throws,
        // instead of using a released handle value.
        _handle.Free();
        *(long*)_context = 0L;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static msclr.TelemetryClientRoot* AllocTelemetryHandle(msclr.TelemetryClientRoot* _context)
    {
        // Allocates a normal handle with a null target. Once SetTelemetryClient stores the client
        // in it, the handle keeps the client alive until it is freed.
        IntPtr _handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(long*)_context = (long)_handle.ToPointer();
        return _context;
    }

    internal static statistic_wrapper.MicrosoftInsightsWrapperImpl* GetWrapperImpl(std.ImplHandle* _this)
    {
        return *(statistic_wrapper.MicrosoftInsightsWrapperImpl**)_this;
    }
}
