/*
 * Drives the own-ship model through the host's parameters and records every position, ping and
 * motion event and every property-change name it raises in one ordered list. Each test sets
 * parameters with Host.Set and then checks both that list and the values read back, so the order
 * of the sets fixes the expected sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Xunit;

namespace Lornevia.ViewManagement.ProcessProxy.Tests
{
    public class OwnShipTests
    {
        private readonly IOwnShip _ownShip = Host.Manager.OwnShip;
        /// <summary>
        /// All four handlers share this list, so the order of different kinds of events can be
        /// asserted against each other.
        /// </summary>
        private readonly List<string> _events = new List<string>();

        public OwnShipTests()
        {
            _ownShip.VesselLatLongUpdateEvent += (sender, e) => _events.Add("Vessel " + e.Latitude + " " + e.Longitude);
            _ownShip.PingLatLongUpdateEvent += (sender, e) => _events.Add("Ping " + e.Latitude + " " + e.Longitude);
            _ownShip.MotionDataUpdateEvent += (sender, e) => _events.Add("Motion " + e.Roll + " " + e.Pitch + " " + e.Heave + " " + e.Heading);
            ((System.ComponentModel.INotifyPropertyChanged)_ownShip).PropertyChanged += (sender, e) => _events.Add(e.PropertyName);
        }

        [Fact]
        public void ValuesAndEventsFollowTheirParameters()
        {
            Host.Set("Vessel/Depth", 12.5);
            Host.Set("Vessel/Roll", 2.0);
            Host.Set("Vessel/Pitch", 1.0);
            Host.Set("Vessel/MruHeading", 270.0);
            Host.Set("Vessel/TransducerOffsetY", -0.5);
            Host.Set("Vessel/PingPosition", new[] { 180.0, 90.0 });
            Host.Set("Vessel/Latitude", 57.25);
            // Latitude alone raises no vessel position event; a single "Vessel 57.25 11.5" entry
            // appears only after Longitude is also set.
            Assert.DoesNotContain(_events, e => e.StartsWith("Vessel"));
            Host.Set("Vessel/Longitude", 11.5);

            Assert.Equal(new[]
            {
                "Depth", "Roll", "Pitch", "Heading", "TransduserOffsetY", "Ping " + Math.PI + " " + Math.PI / 2, "Vessel 57.25 11.5",
            }, _events.Where(e => !e.StartsWith("Motion")));
            Assert.Equal(3, _events.Count(e => e.StartsWith("Motion")));
            // Heave was never set, so the last motion event shows 0 for it.
            Assert.Equal("Motion 2 1 0 270", _events.Last(e => e.StartsWith("Motion")));
            Assert.Equal(new[] { 12.5, 2.0, 1.0, 270.0, -0.5, 180.0, 90.0 },
                new[] { _ownShip.Depth, _ownShip.Roll, _ownShip.Pitch, _ownShip.Heading, _ownShip.TransduserOffsetY, _ownShip.PingLatitude, _ownShip.PingLongitude });
        }

        [Fact]
        public void PingPositionThatIsNotTwoValuesRaisesNothingAndMissingValuesReadZero()
        {
            // A position of three values instead of two raises no event and leaves PingLatitude at
            // zero.
            Host.Set("Vessel/PingPosition", new[] { 1.0, 2.0, 3.0 });

            Assert.Empty(_events);
            Assert.Equal(0.0, _ownShip.PingLatitude);
            Assert.Equal(0.0, _ownShip.Heave);
        }
    }
}
