/*
 * Tests the on/off adapter the shared manager gives for "TRU1". Commands go out as the
 * ".../OnOffCommand" parameter, and values set under the "OnOffManager/TRU1/" prefix come back as
 * adapter events. The constructor records each event as a string in _events. Host.Flush waits for
 * queued dispatcher work, and the events are sorted ordinally before comparing, so their delivery
 * order does not matter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Xunit;

namespace Lornevia.ViewManagement.ProcessProxy.Tests
{
    public class OnOffTests
    {
        private const string Prefix = "OnOffManager/TRU1/";
        private readonly IOnOffAdapter _adapter = Host.Manager.OnOffAdapter("TRU1");
        private readonly List<string> _events = new List<string>();

        public OnOffTests()
        {
            _adapter.OnOnOffStateObjectData += s => _events.Add(s.ToString());
            _adapter.OnBeamformerInfoData += b => _events.Add(b.IpAddress + " " + b.Name);
            _adapter.OnIdChanged += id => _events.Add(id.MajorId + "." + id.MinorId + "." + id.SubId);
            _adapter.OnDebugMessage += m => _events.Add("debug " + m);
            _adapter.OnErrorMessage += m => _events.Add("error " + m);
            _adapter.OnLampGroupDefinition += l => _events.Add(string.Join(";", l.Select(d => d.GroupName + "=" + d.NumberOfLamps)));
        }

        [Fact]
        public void CommandsAndStateTravelThroughTheParameters()
        {
            _adapter.Start();
            Assert.Equal("Start", Host.ParameterServer.GetValue("local", Prefix + "OnOffCommand"));
            _adapter.Shutdown();
            Assert.Equal("Shutdown", Host.ParameterServer.GetValue("local", Prefix + "OnOffCommand"));

            Host.Set(Prefix + "TruState", (int)TruState.On);
            Host.Set(Prefix + "BeamformerInfo", "127.0.0.1:BF1");
            // "1,2:3" is expected to give MajorId 1, MinorId 2 and SubId 3, recorded as "1.2.3".
            Host.Set(Prefix + "TruStateIdMessage", "1,2:3");
            Host.Set(Prefix + "TruDebugMessage", "warming up");
            Host.Set(Prefix + "TruErrorMessage", "fan stopped");
            Host.Set(Prefix + "TruLampGroupDefinition", "PcOn:2;PowerOn:3");
            Host.Flush();
            var expected = new[] { "1.2.3", "127.0.0.1 BF1", "On", "PcOn=2;PowerOn=3", "debug warming up", "error fan stopped" };
            Assert.Equal(expected, _events.OrderBy(e => e, StringComparer.Ordinal));

            _events.Clear();
            // PollState is expected to raise all six events again with the current values.
            _adapter.PollState();
            Host.Flush();
            Assert.Equal(expected, _events.OrderBy(e => e, StringComparer.Ordinal));
        }

        [Fact]
        public void IdWithoutSubIdAndLampGroupsWithUnknownOrMalformedPairs()
        {
            // With no ":" part, the id is expected to have an empty SubId, recorded as "4.5.".
            Host.Set(Prefix + "TruStateIdMessage", "4,5");
            Host.Set(Prefix + "TruLampGroupDefinition", "Siren:1;PcOn;BeamformerOn:4");
            Host.Set(Prefix + "TruLampGroupDefinition", "Siren:1;PcOn");
            Host.Flush();

            // Only "BeamformerOn=4" is expected. The unknown "Siren" and the malformed "PcOn" are
            // dropped, and the second list, left with no valid pair, raises no event at all; an
            // empty list would have been recorded as "".
            Assert.Equal(new[] { "4.5.", "BeamformerOn=4" }, _events.OrderBy(e => e, StringComparer.Ordinal));
        }
    }
}
