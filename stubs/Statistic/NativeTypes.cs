/*
 * Stand-in for the native side of the telemetry glue in 016: the C++ wrapper
 * Statistic::MicrosoftInsightsWrapper and the std and msclr types that the decompiled managed
 * functions of Module1 take pointers to. It is compiled into the same assembly, as the native code
 * was linked into the C++/CLI one. The types only lay out what Module1 reads: the wrapper's
 * availability flag, its implementation holding the gcroot of the TelemetryClient, wide strings,
 * and the opaque chunks. MicrosoftInsightsWrapper also offers what the native callers of the glue
 * do: compute the machine ID and track a feature event through a TelemetryClient.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.ApplicationInsights;

namespace std
{
    /// <summary>
    /// A wide string: its UTF-16 characters and their count.
    /// </summary>
    public unsafe struct WideString
    {
        public char* Characters;
        public int Length;
    }

    public unsafe struct Chunk24C
    {
        public Statistic.TraceValue* Value;
        public long Reserved1;
        public long Reserved2;
    }

    public unsafe struct Handle8A
    {
        public Statistic.MicrosoftInsightsWrapper.MicrosoftInsightsWrapperImpl* Impl;
    }
}

namespace msclr
{
    /// <summary>
    /// A gcroot: the GCHandle of a managed object, as 8 bytes.
    /// </summary>
    public struct TelemetryClientRoot
    {
        public long Handle;
    }
}

namespace Statistic
{
    public struct TraceValue
    {
        public int Value;
    }

    public unsafe struct MicrosoftInsightsWrapper
    {
        public byte IsAvailable;
        public std.Handle8A Impl;

        public struct MicrosoftInsightsWrapperImpl
        {
            public msclr.TelemetryClientRoot Client;
        }

        public static string ComputeUserMachineId(string i_bios_id)
        {
            return Module1.ComputeUserMachineId(i_bios_id);
        }

        /// <summary>
        /// Tracks a feature event through a telemetry client, as the wrapper does for its host.
        /// </summary>
        public static void TrackFeatureEvent(TelemetryClient i_client, string i_feature, string i_sub_feature)
        {
            var impl = new MicrosoftInsightsWrapperImpl();
            var root = &impl.Client;
            Module1.SetTelemetryClient(Module1.AllocTelemetryHandle(root), i_client);
            fixed (char* feature = i_feature, sub_feature = i_sub_feature)
            {
                var featureString = new std.WideString { Characters = feature, Length = i_feature.Length };
                var subFeatureString = new std.WideString { Characters = sub_feature, Length = i_sub_feature.Length };
                Module1.TrackFeatureEvent(&impl, &featureString, &subFeatureString);
            }
            Module1.FreeTelemetryHandle(root);
        }
    }
}
