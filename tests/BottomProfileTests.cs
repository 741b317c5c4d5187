/*
 * Exercises BottomProfileController with the host's parameter server and in-memory publisher. The
 * "SaBottomProfileManager/Profiles" parameter decides which profile names can be opened. Opening a
 * name gives a subscriber that receives profiles published under "BottomProfile,FanID=<name>". The
 * last test covers a controller with no parameter server and one with no manager.
 */
using System;
using System.Collections.Generic;
using Lornevia.CommonAndInterfaces.Interop.ProcessingManagement;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Xunit;

namespace Lornevia.ViewManagement.ProcessProxy.Tests
{
    public class BottomProfileTests
    {
        internal static byte[] Profile(int pingNumber, double range, double depth)
        {
            // Both arrays get the full MaxPoints length and only index 0 is filled, matching
            // NumberOfPoints = 1.
            var profile = new StructBottomProfile { PingNumber = pingNumber, NumberOfPoints = 1, Ranges = new double[StructBottomProfile.MaxPoints], Depths = new double[StructBottomProfile.MaxPoints] };
            profile.Ranges[0] = range;
            profile.Depths[0] = depth;
            return Host.Bytes(profile);
        }

        [Fact]
        public void ProfilesParameterOpensSubscriptionsThatDeliverProfiles()
        {
            var controller = new BottomProfileController(Host.ParameterServer, Host.ProcessingManager, Host.Manager);
            var changes = 0;
            controller.AvailableBottomProfilesChanged += (sender, e) => changes++;
            // While the profiles parameter does not name "Port", opening it gives null rather than
            // a subscriber.
            Assert.Null(controller.OpenSubscription("Port"));

            Host.Set("SaBottomProfileManager/Profiles", new[] { "Port", "Starboard" });
            var subscriber = controller.OpenSubscription("Port");
            var profiles = new List<StructBottomProfile>();
            EventHandler<BottomProfileDataEventArgs> handler = (sender, e) => profiles.Add(e.BottomProfile);
            subscriber.BottomProfileData += handler;
            Assert.Same(subscriber, controller.GetBottomProfileSubscriber("Port"));

            Host.ProcessingManager.Publish("BottomProfile,FanID=Port", Profile(9, 12.5, 80.25));
            var profile = Assert.Single(profiles);
            // PingNumber and NumberOfPoints are converted to double in this array, so Profile(9,
            // 12.5, 80.25) is expected to read back as 9.0, 1.0, 12.5, 80.25.
            Assert.Equal(new[] { 9.0, 1.0, 12.5, 80.25 }, new[] { profile.PingNumber, profile.NumberOfPoints, profile.Ranges[0], profile.Depths[0] });

            // A view still listens: closing the profile, or the profile leaving and coming back, keeps its data.
            controller.CloseSubscription("Port");
            Host.Set("SaBottomProfileManager/Profiles", new[] { "Starboard" });
            Host.Set("SaBottomProfileManager/Profiles", new[] { "Port", "Starboard" });
            Assert.Same(subscriber, controller.OpenSubscription("Port"));
            Host.ProcessingManager.Publish("BottomProfile,FanID=Port", Profile(10, 1.0, 2.0));
            Assert.Equal(2, profiles.Count);

            subscriber.BottomProfileData -= handler;
            // Only after the last handler is removed does dropping "Port" from the list close its
            // publisher subscription.
            Host.Set("SaBottomProfileManager/Profiles", new[] { "Starboard" });
            Assert.DoesNotContain("BottomProfile,FanID=Port", Host.ProcessingManager.Subscriptions.Values);
            // The handler was attached before four Set calls on the profiles parameter, and each
            // is expected to raise AvailableBottomProfilesChanged once, giving 4.
            Assert.Equal(4, changes);
        }

        [Fact]
        public void EmptyProfilesListClearsTheAvailableProfiles()
        {
            var controller = new BottomProfileController(Host.ParameterServer, Host.ProcessingManager, Host.Manager);
            Host.Set("SaBottomProfileManager/Profiles", new[] { "Starboard" });
            var changed = false;
            controller.AvailableBottomProfilesChanged += (sender, e) => changed = true;

            // An empty array, not null, is expected to clear the list and raise the change event.
            Host.Set("SaBottomProfileManager/Profiles", new string[0]);

            Assert.True(changed);
            Assert.Null(controller.OpenSubscription("Starboard"));
        }

        [Fact]
        public void ControllerWithoutParameterServerFollowsTheSourceAndWithoutManagerOpensOnItsPublisher()
        {
            // A controller with no parameter server is kept alive across a source switch and back;
            // the test only requires that neither switch throws.
            new BottomProfileController(null, Host.ProcessingManager, Host.Manager);
            try
            {
                Host.DataSourceManager.SetActiveSourceApplication(new RemoteApplication("Data Player", new ProcessedDataPublisher()));
            }
            finally
            {
                Host.DataSourceManager.SetActiveSourceApplication(new RemoteApplication("Local", Host.ProcessingManager));
                Host.Flush();
            }

            var publisher = new ProcessedDataPublisher();
            // With no manager, the controller is expected to open subscriptions on the publisher
            // it was given. The subscription string is exactly the type and key, with no further
            // fields.
            var controller = new BottomProfileController(Host.ParameterServer, publisher, null);
            Host.Set("SaBottomProfileManager/Profiles", new[] { "Stern" });
            Assert.NotNull(controller.OpenSubscription("Stern"));
            Assert.Equal(new[] { "BottomProfile,FanID=Stern" }, publisher.Subscriptions.Values);
        }
    }
}
