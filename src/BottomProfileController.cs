using System;
using System.Collections.Generic;
using System.Linq;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.ProcessingManagement;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;

namespace Lornevia.ViewManagement.ProcessProxy
{
    /// <summary>
    /// Tracks the profile IDs published in "SaBottomProfileManager/Profiles" and keeps at most one
    /// BottomProfileSubscriber per opened profile ID.
    /// </summary>
    public class BottomProfileController : IBottomProfileController
    {
        private ParameterProxySet _parameterProxySet;
        private ParameterProxy _profileIDs;
        private Dictionary<string, BottomProfileSubscriber> _profileDictionary;
        private List<string> _availableProfiles;

        private IProcessedDataPublisher _bottomProfileManager;
        private IProcessProxyManager _processProxyManager;

        public BottomProfileController(IParameterServerDN parameterServer, IProcessedDataPublisher bottomProfileManager, IProcessProxyManager processProxyManager)
        {
            ApplicationSourceName = "Local";
            if (processProxyManager != null)
            {
                processProxyManager.ActiveSourceApplicationChanged += this.ProcessProxyManager_ActiveSourceApplicationChanged;
            }

            _processProxyManager = processProxyManager;
            _bottomProfileManager = bottomProfileManager;
            _profileDictionary = new Dictionary<string, BottomProfileSubscriber>();
            _availableProfiles = new List<string>();

            if (parameterServer != null)
            {
                _parameterProxySet = new ParameterProxySet(parameterServer);
                _profileIDs = new ParameterProxy();
                _parameterProxySet.Add(_profileIDs.Initialize("SaBottomProfileManager/Profiles"));
                _profileIDs.ValueChangeEvent += ProfileIDs_ValueChangeEvent;
                // Starts on "Local". The active source change handler later moves the set to the
                // new application.
                _parameterProxySet.Subscribe(ApplicationSourceName);
            }
        }

        private void ProcessProxyManager_ActiveSourceApplicationChanged(string applicationSourceName)
        {
            ApplicationSourceName = applicationSourceName;
            if (_parameterProxySet != null)
            {
                // Drops the subscription on the previous source before binding the same set to the
                // new application name.
                _parameterProxySet.Unsubscribe();
                _parameterProxySet.Subscribe(ApplicationSourceName);
            }
        }

        protected string ApplicationSourceName { get; set; }

        /// <summary>
        /// Interface to get a profile subscriber. 
        /// Used by any object to get a bottom profile with the given ID, 
        /// The BottomProfileSubscriber has to be closed for data transfer from core to client
        /// </summary>
        /// <param name="profileId">the ID of the bottom profile</param>
        /// <returns>BottomProfileSubscriber or null if not exists</returns>
        public BottomProfileSubscriber GetBottomProfileSubscriber(string profileId)
        {
            BottomProfileSubscriber profileSubscription;
            // Returns null when the profile is not open. A null profileId throws from the
            // dictionary lookup.
            _profileDictionary.TryGetValue(profileId, out profileSubscription);
            return profileSubscription;
        }

        /// <summary>
        /// Closes BottomProfileSubscriber subscription and removes it from Dictionary _profileDictionary, once it has no subscribers
        /// </summary>
        public void CloseSubscription(string removedProfile)
        {
            BottomProfileSubscriber profileSubscriber;
            _profileDictionary.TryGetValue(removedProfile, out profileSubscriber);
            // Unknown profile IDs are ignored.
            if (profileSubscriber != null)
            {
                // While the subscriber still has subscribers it stays open and in the dictionary.
                // Another close call is needed after the last one leaves.
                if (!profileSubscriber.HasSubscribers)
                {
                    profileSubscriber.Unsubscribe();
                    _profileDictionary.Remove(removedProfile);
                }
            }
        }

        /// <summary>
        /// Opens BottomProfileSubscriber subscription, adds it to dictionary _profileDictionary if not exists
        /// </summary>
        /// <returns>the BottomProfileSubscriber associated with profileId</returns>
        public BottomProfileSubscriber OpenSubscription(string profileId)
        {
            BottomProfileSubscriber profileSubscriber = null;
            // Only IDs in the latest parameter value can be opened. Any other ID gets null.
            if (_availableProfiles.Contains(profileId))
            {
                _profileDictionary.TryGetValue(profileId, out profileSubscriber);
                // Reuses an existing subscriber, so repeated opens of one ID share a single
                // instance.
                if (profileSubscriber == null)
                {
                    // The process proxy manager's BottomProfileManager takes precedence over the
                    // publisher passed to the constructor.
                    profileSubscriber = new BottomProfileSubscriber(_processProxyManager != null ? _processProxyManager.BottomProfileManager : _bottomProfileManager, profileId);
                    _profileDictionary.Add(profileId, profileSubscriber);
                }
            }
            return profileSubscriber;
        }

        public event EventHandler<EventArgs> AvailableBottomProfilesChanged;

        public void OnAvailableBottomProfilesChanged()
        {
            // Copies the delegate so a handler removed between the null check and the call cannot
            // cause a null invocation.
            EventHandler<EventArgs> tmp = AvailableBottomProfilesChanged;
            if (tmp != null)
            {
                tmp(this, new EventArgs());
            }
        }

        /// <summary>
        /// Get a list of available profiles. References ProfileIDs parameter (and updates if value changes)
        /// </summary>
        internal void ProfileIDs_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            bool eventsubmit = false;
            // A null value leaves the available list unchanged and raises no event.
            if (args.parameterValue == null)
            {
                return;
            }
            // Throws InvalidCastException if the value is not a string array.
            IEnumerable<string> list = (string[])args.parameterValue;
            if (list.Any())
            {
                try
                {
                    List<string> newProfiles = new List<string>(list);
                    // The event is raised on any change in content or order. For example [A,B] to
                    // [B,A] raises it but closes nothing.
                    if (!newProfiles.SequenceEqual(_availableProfiles)) //at the start, this will be true because we set the available profiles as a new list that is empty
                    {
                        eventsubmit = true;
                    }
                    // Old [A,B,C] and new [B] closes A and C. A profile that still has subscribers
                    // stays open.
                    List<string> diff = _availableProfiles.Except(newProfiles).ToList();
                    diff.ForEach(CloseSubscription);
                    _availableProfiles = new List<string>(newProfiles);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }
            }
            else
            {
                // No profiles to load, tell proxy.
                if (_availableProfiles.Count > 0)
                {
                    _availableProfiles.Clear();
                    eventsubmit = true;
                }
            }
            if (eventsubmit)
            {
                OnAvailableBottomProfilesChanged();
            }
        }
    }
}
