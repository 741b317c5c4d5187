/*
 * Connects one bottom profile id to a processed-data publisher and turns its raw buffers into
 * typed events. The constructor opens a subscription at once, keeping the cookie the publisher
 * hands back; NotifyDataChanged then deserializes each buffer carrying that cookie into a
 * StructBottomProfile and raises BottomProfileData. HasSubscribers reports whether any handler is
 * still attached, and CloseSubscription or Unsubscribe hands the cookie back and resets it to zero
 * so a second close does nothing.
 */
using System;
using NLog;
using Lornevia.CommonAndInterfaces.Interop.ProcessingManagement;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility;

namespace Lornevia.ViewManagement.ProcessProxy
{
    /// <summary>
    /// Subscribes on IBottomProfile from SaProcessor.BottomProfileManager
    /// </summary>
    public class BottomProfileSubscriber : IProcessedDataSubscriber
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Cookie of the open subscription; zero means none is open, either because subscribing
        /// failed or because it has been closed.
        /// </summary>
        private int _profileCookie;
        private IProcessedDataPublisher _bottomProfileManager;

        public BottomProfileSubscriber(IProcessedDataPublisher bottomProfileManager, string profileId)
        {
            _bottomProfileManager = bottomProfileManager;
            OpenSubscriptions(profileId);
        }

        /// <summary>
        /// Subscribes only when a publisher exists and the id is longer than three characters;
        /// otherwise the cookie stays zero and no data arrives.
        /// </summary>
        private void OpenSubscriptions(string profileId)
        {
            // Subscribe to sonar processing manager only if reference is present.
            if (_bottomProfileManager != null && profileId.Length > 3)
            {
                int cookie = 0;
                string subscriptionString = $"BottomProfile,FanID={profileId}";
                _bottomProfileManager.OpenSubscription(subscriptionString, this, ref cookie);
                // The publisher reports failure by leaving the cookie at zero, so only a non-zero
                // value is kept.
                if (cookie != 0)
                {
                    _profileCookie = cookie;
                }
                else
                {
                    _logger.Error("Profile output failed to subscribe on profile data.");
                }
            }
        }

        public void CloseSubscription()
        {
            if (_bottomProfileManager != null && _profileCookie != 0)
            {
                _bottomProfileManager.CloseDataSubscription(_profileCookie);
                _profileCookie = 0;
            }
        }

        public bool HasSubscribers
        {
            // True while at least one handler is attached; a caller can use this to decide whether
            // the subscription may be closed.
            get { return BottomProfileData != null; }
        }

        public event EventHandler<BottomProfileDataEventArgs> BottomProfileData;

        /// <summary>
        /// Fire the event with bottom profile data. Called from BottomProfileController
        /// </summary>
        public void OnBottomProfileData(StructBottomProfile bottomProfile)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<BottomProfileDataEventArgs> tmp = BottomProfileData;
            if (tmp != null)
            {
                tmp(this, new BottomProfileDataEventArgs(bottomProfile));
            }
        }

        /// <summary>
        /// Callback
        /// </summary>
        public void NotifyDataChanged(int lCookie, int nBufLength, byte[] pBuf)
        {
            // Buffers for any other cookie are ignored, so only this profile's data is raised.
            if (lCookie == _profileCookie)
            {
                // Build an IBottomProfile internal object from the BufferLength and BufferPointer provided. 
                StructBottomProfile bottomProfile = (StructBottomProfile)RawSerializing.Deserialize(pBuf, typeof(StructBottomProfile));

                OnBottomProfileData(bottomProfile);
            }
        }

        public void Unsubscribe()
        {
            // Same steps as CloseSubscription: the cookie is returned once and cleared, so
            // repeated calls are harmless.
            if (_bottomProfileManager != null && _profileCookie != 0)
            {
                _bottomProfileManager.CloseDataSubscription(_profileCookie);
                _profileCookie = 0;
            }
        }
    }
}
