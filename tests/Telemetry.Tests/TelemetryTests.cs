/*
 * Tests MicrosoftInsightsWrapper: how it derives the machine id, and that a feature event reaches
 * a TelemetryClient's channel. The stub Channel keeps sent items in a list instead of transmitting
 * them, so the test can inspect exactly what was tracked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Statistic;
using Xunit;

namespace Telemetry.Tests
{
    public class TelemetryTests
    {
        private sealed class Channel : ITelemetryChannel
        {
            public readonly List<ITelemetry> Sent = new List<ITelemetry>();
            public bool? DeveloperMode { get; set; }
            public string EndpointAddress { get; set; }
            public void Send(ITelemetry item) { Sent.Add(item); }
            public void Flush() { }
            public void Dispose() { }
        }

        [Fact]
        public void TheMachineIdIsTheSha1OfUserAndBiosInLowerCase()
        {
            // The identity is the user domain, the user name and the BIOS text joined and
            // lowercased, and the wrapper must hash the same UTF-8 bytes.
            var identity = (Environment.UserDomainName + Environment.UserName + "BIOS-1234").ToLower();
            // SHA-1 gives 20 bytes, each written as two lowercase hex digits, for 40 characters in
            // all.
            var expected = string.Concat(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(identity)).Select(b => b.ToString("x2")));

            Assert.Equal(expected, MicrosoftInsightsWrapper.ComputeUserMachineId("BIOS-1234"));
            // Passing null instead of the BIOS text must give a different id.
            Assert.NotEqual(expected, MicrosoftInsightsWrapper.ComputeUserMachineId(null));
        }

        [Fact]
        public void AFeatureEventReachesTheTelemetryClientsChannel()
        {
            var channel = new Channel();
            var client = new TelemetryClient(new TelemetryConfiguration { TelemetryChannel = channel, ConnectionString = "InstrumentationKey=00000000-0000-0000-0000-000000000000" });

            // One call must produce exactly one EventTelemetry named after the feature, with the
            // sub-feature stored under "SubFeature".
            MicrosoftInsightsWrapper.TrackFeatureEvent(client, "Export", "AMX");

            // Assert.Single fails if the wrapper sent more than one item or none.
            var sent = Assert.IsType<EventTelemetry>(Assert.Single(channel.Sent));
            Assert.Equal("Export", sent.Name);
            Assert.Equal("AMX", sent.Properties["SubFeature"]);
        }
    }
}
