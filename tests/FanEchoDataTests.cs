/*
 * Tests FanSubscriptionController and FanSubscriber against the host's publisher. TvgData
 * subscriptions open for each beam channel of a fan only once the ping-channel parameter is set.
 * Published packets come back as ChannelParcel events, and the view-range parameter rewrites the
 * subscription strings. Unsubscribing or disposing closes the subscriptions. FanInfo is a minimal
 * fan description, and Packet builds the raw bytes of a StructTvgPowerAngle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Xunit;

namespace Lornevia.ViewManagement.ProcessProxy.Tests
{
    public class FanEchoDataTests
    {
        private readonly ProcessProxyManager _manager = Host.Manager;

        internal class FanInfo : IFanDisplayInfo
        {
            public string Name { get; set; }
            public List<string> Beams { get; set; }

            public object Clone()
            {
                return MemberwiseClone();
            }
        }

        internal static byte[] Packet(int pingNumber, params short[] samples)
        {
            // The samples are copied into a full-size array whose remaining entries stay zero;
            // AmplitudeValues tells how many of them are real.
            var data = new short[StructTvgPowerAngle.MaxSamples];
            samples.CopyTo(data, 0);
            return Host.Bytes(new StructTvgPowerAngle { PingNumber = pingNumber, StartIndex = 5, TotalValues = 100, AmplitudeValues = samples.Length, SampleDataElement = data });
        }

        private static IEnumerable<string> TvgSubscriptions()
        {
            // Only channels named "Fan..." count, so subscriptions left by other tests on the
            // shared publisher (such as "RemoteA" or bottom profiles) do not disturb the
            // assertions.
            return Host.ProcessingManager.Subscriptions.Values.Where(s => s.StartsWith("TvgData,ChannelID=Fan"));
        }

        [Fact]
        public void SubscriptionWaitsForPingChannelsThenDeliversParcelsAndFollowsViewRange()
        {
            // Clearing the ping channels first makes Subscribe wait, as the empty assertion after
            // it checks.
            Host.Set("PingManager/PingChannels", null);
            var controller = new FanSubscriptionController();
            var parcels = new List<ChannelParcelEventArgs>();
            controller.ChannelParcel += (sender, e) => parcels.Add(e);
            // 40 is the starting maximum, and the test sets it back to 40 afterwards for later
            // tests.
            Assert.Equal(40.0, controller.MaximumSignalValue);

            controller.Subscribe(new[] { new FanInfo { Name = "Fan", Beams = new List<string> { "FanA", "FanB" } } }, 25.0);
            Assert.Empty(TvgSubscriptions());
            Host.Set("PingManager/PingChannels", new[] { "FanA" });
            // The channel list only names FanA, yet both beams are subscribed: it only has to
            // arrive. The range 25.0 appears with two decimals, as "Range=25.00".
            Assert.Equal(new[] { "TvgData,ChannelID=FanA,TVGType=TVGUser,Range=25.00,Refresh=true", "TvgData,ChannelID=FanB,TVGType=TVGUser,Range=25.00,Refresh=true" }, TvgSubscriptions());

            Host.ProcessingManager.Publish("TvgData,ChannelID=FanB", Packet(7, 3, -4, 5));
            var parcel = Assert.Single(parcels);
            // FanB is the second beam, so BeamNumber is 1 and BeamsInFan 2. StartIndex 5 and
            // TotalValues 100 are the fixed values Packet writes, and three samples come from
            // AmplitudeValues = 3.
            Assert.Equal(new object[] { "Fan", "FanB", 1, 7, 5, 100, 2 },
                new object[] { parcel.FanName, parcel.ChannelName, parcel.BeamNumber, parcel.PingNumber, parcel.StartIndex, parcel.TotalNumberOfSamplesForChannel, parcel.BeamsInFan });
            Assert.Equal(new short[] { 3, -4, 5 }, parcel.Samples);

            Host.Set("Display/ViewRange", 50.0);
            Assert.Equal(50.0, controller.ViewRange);
            Assert.All(TvgSubscriptions(), s => Assert.Contains("Range=50.00", s));

            Host.Set("View Proxy Manager/MaximumSignalValue", 55.0);
            Assert.Equal(55.0, controller.MaximumSignalValue);
            Host.Set("View Proxy Manager/MaximumSignalValue", 40.0);

            controller.Unsubscribe();
            Assert.Empty(TvgSubscriptions());
        }

        [Fact]
        public void DisposedControllerReleasesItsFanAndParameterSubscriptions()
        {
            Host.Set("PingManager/PingChannels", new[] { "FanD" });
            var controller = new FanSubscriptionController();
            controller.Subscribe(new[] { new FanInfo { Name = "Fan", Beams = new List<string> { "FanD" } } }, 30.0);
            Assert.Single(TvgSubscriptions());
            // After Dispose the range no longer follows the parameter: if it was 50.0, setting
            // 51.0 leaves it at 50.0.
            var viewRange = controller.ViewRange;

            controller.Dispose();

            Assert.Empty(TvgSubscriptions());
            Host.Set("Display/ViewRange", viewRange + 1.0);
            Assert.Equal(viewRange, controller.ViewRange);
        }

        [Fact]
        public void EmptyOrUnknownPacketsAreDroppedAndAnEqualChannelListDoesNotResubscribe()
        {
            var subscriber = new FanSubscriber("Fan");
            var parcels = 0;
            subscriber.ChannelParcel += (sender, e) => parcels++;
            Assert.Equal(1, subscriber.Subscribe(new List<string> { "FanC" }, 10.0));
            var cookies = Host.ProcessingManager.Subscriptions.Keys.ToList();

            Assert.Equal(1, subscriber.Subscribe(new List<string> { "FanC" }, 10.0));
            // The publisher's cookie set is unchanged, so subscribing again with an equal list
            // neither closed nor reopened anything.
            Assert.Equal(cookies, Host.ProcessingManager.Subscriptions.Keys);

            // Packet(1) carries no samples (AmplitudeValues 0), so it is expected to raise no
            // parcel.
            Host.ProcessingManager.Publish("TvgData,ChannelID=FanC", Packet(1));
            // The stub's cookies start at 1, so -1 matches no subscription and the packet is
            // dropped even though it has one sample.
            subscriber.NotifyDataChanged(-1, 0, Packet(2, 1));
            Assert.Equal(0, parcels);
            subscriber.Unsubscribe();
        }
    }
}
