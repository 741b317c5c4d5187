/*
 * Checks what happens when the data source manager makes a remote application active. The shared
 * manager is expected to report the change and to take parameters set under that application's
 * name. New bottom-profile and fan subscriptions are then expected to open on the remote
 * application's publisher instead of the host's. The finally block makes "Local" with the host's
 * processing manager active again and flushes the dispatcher, so later tests run against the local
 * source.
 */
using System.Collections.Generic;
using System.Linq;
using Lornevia.CommonAndInterfaces.Interop.ProcessingManagement;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Xunit;

namespace Lornevia.ViewManagement.ProcessProxy.Tests
{
    public class ActiveSourceTests
    {
        private readonly ProcessProxyManager _manager = Host.Manager;

        [Fact]
        public void RemoteApplicationBecomesTheSourceOfParametersAndEchoData()
        {
            const string player = "Data Player";
            var remote = new ProcessedDataPublisher();
            var fans = new FanSubscriptionController();
            var profiles = new BottomProfileController(Host.ParameterServer, Host.ProcessingManager, _manager);
            var changedTo = new List<string>();
            var pings = new List<int>();
            _manager.ActiveSourceApplicationChanged += changedTo.Add;
            _manager.PingInfoEvent += (sender, e) => pings.Add(e.PingNumber);
            try
            {
                // The assertion follows with no Host.Flush, so the manager is expected to raise
                // ActiveSourceApplicationChanged synchronously while the data source manager
                // notifies its observers.
                Host.DataSourceManager.SetActiveSourceApplication(new RemoteApplication(player, remote));
                Assert.Equal(new[] { player }, changedTo);

                // Values are set under the player's name, not through Host.Set (which writes under
                // "Local"), so each assertion below shows the manager reading the active source's
                // parameters.
                Host.ParameterServer.SetValue(player, "SystemManager/OperationMode", "Replay");
                Host.ParameterServer.SetValue(player, "Vessel/Heave", 1.25);
                Host.ParameterServer.SetValue(player, "PingManager/PingNumber", 77);
                Host.ParameterServer.SetValue(player, "SaBottomProfileManager/Profiles", new[] { "Remote" });
                Host.ParameterServer.SetValue(player, "PingManager/PingChannels", new[] { "RemoteA" });
                Assert.True(_manager.IsInReplayMode);
                Assert.Equal(1.25, _manager.OwnShip.Heave);
                Assert.Equal(new[] { 77 }, pings);
                Assert.NotNull(profiles.OpenSubscription("Remote"));

                fans.Subscribe(new[] { new FanEchoDataTests.FanInfo { Name = "Remote", Beams = new List<string> { "RemoteA" } } }, 20.0);
                // Only the first two comma-separated fields are compared, so the range, TVG type
                // and refresh options of the TvgData string do not matter. The profile
                // subscription was opened first, at the OpenSubscription call above, which is why
                // it comes first.
                Assert.Equal(new[] { "BottomProfile,FanID=Remote", "TvgData,ChannelID=RemoteA" }, remote.Subscriptions.Values.Select(s => s.Split(',')[0] + "," + s.Split(',')[1]));
                fans.Unsubscribe();
            }
            finally
            {
                Host.DataSourceManager.SetActiveSourceApplication(new RemoteApplication("Local", Host.ProcessingManager));
                Host.Flush();
            }
        }
    }
}
