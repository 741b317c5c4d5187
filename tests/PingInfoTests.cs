/*
 * Sets every ping-related parameter and checks that none of them raises a ping-info event, then
 * sets the ping number and checks that the single event carries all the figures.
 */
using System;
using Xunit;

namespace Lornevia.ViewManagement.ProcessProxy.Tests
{
    public class PingInfoTests
    {
        [Fact]
        public void NewPingNumberRaisesPingInfoWithTheFiguresOfThePing()
        {
            PingInfoEventArgs info = null;
            Host.Manager.PingInfoEvent += (sender, e) => info = e;
            Host.Set("Display/RequestedViewRange", 150.0);
            Host.Set("Vessel/PingPosition", new[] { 90.0, -45.0 });
            Host.Set("Vessel/Depth", 3.0);
            Host.Set("Vessel/MruHeading", 180.0);
            Host.Set("Vessel/Roll", 90.0);
            Host.Set("Vessel/Pitch", -90.0);
            Host.Set("Vessel/TransducerOffsetX", 1.0);
            Host.Set("Vessel/TransducerOffsetY", 2.0);
            Host.Set("Vessel/TransducerOffsetZ", 3.0);
            Assert.Null(info);

            // Only this parameter raises PingInfoEvent; the values set earlier are gathered into
            // it.
            Host.Set("PingManager/PingNumber", 42);

            Assert.Equal(42, info.PingNumber);
            // Angles arrive in radians: 90 and -45 give Math.PI / 2 and -Math.PI / 4, and heading
            // 180 gives Math.PI. Range, depth and the maximum signal value of 40 are passed
            // unconverted.
            Assert.Equal(new[] { 150.0, Math.PI / 2, -Math.PI / 4, 3.0, Math.PI, Math.PI / 2, -Math.PI / 2, 40.0 },
                new[] { info.Range, info.VesselLatitude, info.VesselLongitude, info.VesselDepth, info.VesselHeading, info.VesselRoll, info.VesselPitch, info.MaximumSignalValue });
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, new[] { info.TransducerOffset.X, info.TransducerOffset.Y, info.TransducerOffset.Z });
        }
    }
}
