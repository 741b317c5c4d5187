/*
 * Contract for bottom-profile subscribers keyed by profile id: open, look up and close
 * subscriptions, with a change event raised through OnAvailableBottomProfilesChanged.
 */
using System;

namespace Lornevia.ViewManagement.ProcessProxy
{
    #region IBottomProfileController
    public interface IBottomProfileController
    {
        BottomProfileSubscriber GetBottomProfileSubscriber(string profileId);
        void CloseSubscription(string removedProfile);
        BottomProfileSubscriber OpenSubscription(string profileId);
        event EventHandler<EventArgs> AvailableBottomProfilesChanged;

        void OnAvailableBottomProfilesChanged();
    }
    #endregion
}
