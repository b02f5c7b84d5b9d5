/*
 * Stand-in for the native side of the telemetry glue in StatisticWrapper: the C++ wrapper
 * Statistic::MicrosoftInsightsWrapper and the std and msclr types that the managed functions of
 * StatisticWrapperFunctions take pointers to. It is compiled into the same assembly, as the native
 * code was linked into the C++/CLI one. The types only lay out what StatisticWrapperFunctions
 * reads: the wrapper's availability flag, its implementation holding the gcroot of the
 * TelemetryClient, wide strings, and the opaque chunks. MicrosoftInsightsWrapper also offers what
 * the native callers of the glue do: compute the machine ID and track a feature event through a
 * TelemetryClient.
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

    public unsafe struct TraceValueChunk
    {
        public Statistic.TraceValue* Value;
        public long Reserved1;
        public long Reserved2;
    }

    public unsafe struct ImplHandle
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
        public std.ImplHandle Impl;

        public struct MicrosoftInsightsWrapperImpl
        {
            public msclr.TelemetryClientRoot Client;
        }

        public static string ComputeUserMachineId(string i_bios_id)
        {
            return StatisticWrapperFunctions.ComputeUserMachineId(i_bios_id);
        }

        /// <summary>
        /// Tracks a feature event through a telemetry client, as the wrapper does for its host.
        /// </summary>
        public static void TrackFeatureEvent(TelemetryClient i_client, string i_feature, string i_sub_feature)
        {
            var impl = new MicrosoftInsightsWrapperImpl();
            var root = &impl.Client;
            StatisticWrapperFunctions.SetTelemetryClient(StatisticWrapperFunctions.AllocTelemetryHandle(root), i_client);
            fixed (char* feature = i_feature, sub_feature = i_sub_feature)
            {
                var featureString = new std.WideString { Characters = feature, Length = i_feature.Length };
                var subFeatureString = new std.WideString { Characters = sub_feature, Length = i_sub_feature.Length };
                StatisticWrapperFunctions.TrackFeatureEvent(&impl, &featureString, &subFeatureString);
            }
            StatisticWrapperFunctions.FreeTelemetryHandle(root);
        }
    }
}
