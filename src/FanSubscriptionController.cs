/*
 * Manages a set of FanSubscriber objects, one per fan name, and re-raises their ChannelParcel
 * events to its own listeners. Subscribe compares the requested fans with the current subscribers
 * by name, drops the ones no longer wanted and creates the new ones. It only creates them once the
 * ping channels value has reported a non-empty first channel; before that, the latest request is
 * cloned and stored, then replayed when that channel arrives. A change of active source
 * application re-points the server parameter set, and view range changes are pushed to every live
 * subscriber.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility.Logging;
using System.Linq;


namespace Lornevia.ViewManagement.ProcessProxy
{
    public partial class FanSubscriptionController : INotifyPropertyChanged, System.IDisposable
    {
        #region Private members


        /// <summary>
        /// Stays false until the ping channel handler sees a usable first channel; while false,
        /// Subscribe stores its arguments instead of creating subscribers.
        /// </summary>
        private bool _processingLayerReadyForSubscriptions = false;


        /// <summary>
        /// Holds the live subscribers, whose names Subscribe treats as the current subscription
        /// when it works out what to add or remove.
        /// </summary>
        private List<FanSubscriber> _fanSubscribers = new List<FanSubscriber>();

        /// <summary>
        /// Starts at 20 until a view range value arrives.
        /// </summary>
        private double _viewRange = 20;

        private double _maximumSignalValue;

        private DoubleParameterProxy _viewRangeParameter = new DoubleParameterProxy();

        private DoubleParameterProxy _maximumSignalValueParameter = new DoubleParameterProxy();

        private ParameterProxySet _localParameterProxySet = null;

        private ParameterProxySet _serverParameterProxySet = null;

        private ParameterProxy _pingChannelsParameter = new ParameterProxy();

        private ParameterProxy _dataset4DisplayParameter = new ParameterProxy();

        /// <summary>
        /// Only the most recent postponed request is kept, because each postponed Subscribe call
        /// overwrites it; it is null when nothing is waiting.
        /// </summary>
        private SubscriptionParameters _postponedSubscriptionParameters = null;

        #endregion


        #region Public interface


        public FanSubscriptionController()
        {
            // Subscribe to active source changes
            ProcessProxyManager.Instance.ActiveSourceApplicationChanged += processProxyManager_ActiveSourceApplicationChanged;

            // The handler is attached before the parameter system is set up.
            SetupParameterSystem();
        }

        /// <summary>
        /// Releases the active source, fan and parameter subscriptions; the owner calls it when done with the controller.
        /// </summary>
        public void Dispose()
        {
            // Unsubscribe to active source changes
            ProcessProxyManager.Instance.ActiveSourceApplicationChanged -= processProxyManager_ActiveSourceApplicationChanged;

            // Unsubscribe all data
            Unsubscribe();

            // The null checks let a second Dispose call pass without touching the sets again.
            if (_localParameterProxySet != null)
            {
                _localParameterProxySet.Unsubscribe();
                _localParameterProxySet = null;
            }

            if (_serverParameterProxySet != null)
            {
                _serverParameterProxySet.Unsubscribe();
                _serverParameterProxySet = null;
            }
        }

        public double ViewRange
        {
            get
            {
                return _viewRange;
            }
            private set
            {
                if (value != _viewRange)
                {
                    _viewRange = value;
                    OnPropertyChanged("ViewRange");
                }
            }
        }

        public double MaximumSignalValue
        {
            get
            {
                return _maximumSignalValue;
            }
            private set
            {
                if (value != _maximumSignalValue)
                {
                    _maximumSignalValue = value;
                    OnPropertyChanged("MaximumSignalValue");
                }
            }
        }

        /// <summary>
        /// Point the subscribers at a data source application, eg "Data Player"
        /// </summary>
        /// <param name="dataSourceApplication"></param>
        public void SetupSubscription(string dataSourceApplication)
        {
            // Subscribe local/display parameters
            if (!_localParameterProxySet.IsValid()) _localParameterProxySet.Subscribe("Local");

            // Unsubscribe the old and subscribe the new the server parameters
            _serverParameterProxySet.Unsubscribe();
            // SetupSubscription must not run after Dispose, because Dispose sets both parameter
            // sets to null and this method uses them without checking.
            _serverParameterProxySet.Subscribe(dataSourceApplication);
        }

        /// <summary>
        /// Subscribe to a fan tank image possibly embedded in a 2D beam composite
        /// </summary>
        /// <param name="fanDisplayInfoCollection">Collection of fans to subscribe to</param>
        /// <param name="range">Maximum range in meters, NOT the trackpoint range</param>
        public void Subscribe(IEnumerable<IFanDisplayInfo> fanDisplayInfoCollection, double range)
        {
            // Remove the old subscribers that no longer is in the collection
            // Create a list of currently subscribed names first
            var currentSubscribedFanNames = _fanSubscribers.Select(fan => fan.Name);

            // Then the new ones from the collection to subscribe upon
            var collectionSubscribedFanNames = fanDisplayInfoCollection.Select(fanInfo => fanInfo.Name);

            // Get the subscribed fans not to be subscribed any longer
            var fansToUnsubscribeNames = currentSubscribedFanNames.Except(collectionSubscribedFanNames);

            // Get the fans from the collection to subscribe to
            var fansToSubscribeNames = collectionSubscribedFanNames.Except(currentSubscribedFanNames);

            // Unsubscribe to the unwanted subscribers
            Unsubscribe(fansToUnsubscribeNames);

            // Unwanted fans are removed even while subscriptions are postponed. New ones are added
            // only when the processing layer is ready. For example, with A and B subscribed and a
            // request for B and C, A is unsubscribed and only C gets a new subscriber.
            if (_processingLayerReadyForSubscriptions == true)
            {
                // Subscribe the new fans
                foreach (var fanInfo in fanDisplayInfoCollection)
                {
                    // fansToSubscribeNames is a lazy query over _fanSubscribers, so it is
                    // evaluated again on each check. A name already added earlier in this loop is
                    // excluded, so a name repeated in the collection yields only one subscriber.
                    if (fansToSubscribeNames.Contains(fanInfo.Name) == true)
                    {
                        var subscriber = new FanSubscriber(fanInfo.Name);
                        subscriber.Subscribe(fanInfo.Beams, range);
                        // The ChannelParcel handler is attached here and detached in both
                        // Unsubscribe overloads, so removed subscribers stop feeding this
                        // controller.
                        subscriber.ChannelParcel += fanSubscriber_ChannelParcel;

                        _fanSubscribers.Add(subscriber);
                    }
                }
            }
            else
            {
                // Each item is cloned into a new list, so a replay later uses the fan data as it
                // was at this call.
                _postponedSubscriptionParameters = new SubscriptionParameters(fanDisplayInfoCollection.
                    Select(item => (IFanDisplayInfo)item.Clone()).ToList(), range);
            }
        }

        /// <summary>
        /// Perform unsubscription to the subscribers
        /// </summary>
        /// <param name="names"></param>
        private void Unsubscribe(IEnumerable<string> names)
        {
            // This is a lazy query, so it is evaluated again in the loop and in RemoveAll below
            // rather than captured once.
            var subscribers = _fanSubscribers.Where(fanSubscriber => names.Contains(fanSubscriber.Name));

            foreach (FanSubscriber subscriber in subscribers)
            {
                subscriber.Unsubscribe();
                subscriber.ChannelParcel -= fanSubscriber_ChannelParcel;
            }

            // Removing entries after the loop keeps _fanSubscribers unchanged while it is being
            // enumerated above.
            _fanSubscribers.RemoveAll(subscriber => subscribers.Contains(subscriber));
        }

        /// <summary>
        /// Perform unsubscription to all subscribers
        /// </summary>
        public void Unsubscribe()
        {
            foreach (FanSubscriber subscriber in _fanSubscribers)
            {
                subscriber.Unsubscribe();
                subscriber.ChannelParcel -= fanSubscriber_ChannelParcel;
            }

            _fanSubscribers.Clear();
        }

        private void fanSubscriber_ChannelParcel(object sender, ChannelParcelEventArgs e)
        {
            // Passes on the original sender, so listeners receive the FanSubscriber that produced
            // the parcel, not this controller.
            OnChannelParcel(sender, e);
        }

        #region  Event handling


        private void processProxyManager_ActiveSourceApplicationChanged( string applicationSourceName)
        {
            SetupSubscription(applicationSourceName);
        }

        void _viewRangeParameter_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            // The value is cast straight to double. Nothing happens when it matches the current
            // range, so subscribers are not updated again with the same value.
            if (ViewRange != (double)args.parameterValue)
            {
                ViewRange = (double)args.parameterValue;

                foreach (var fanSubscriber in _fanSubscribers)
                {
                    // Only subscribers that already exist are updated here.
                    fanSubscriber.UpdateSubscription(ViewRange);
                }
            }
        }

        void _maximumSignalValue_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            MaximumSignalValue = (double)args.parameterValue;
        }

        void _pingChannelsParameter_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            try
            {
                var pingChannelArray = (IEnumerable<string>)args.parameterValue;
                if (pingChannelArray != null && pingChannelArray.Any())
                {
                    string pingChannel = pingChannelArray.First();
                    if (!string.IsNullOrEmpty(pingChannel))
                    {
                        // The flag is set before the replay below; otherwise the replayed
                        // Subscribe call would only store the request again instead of
                        // subscribing.
                        _processingLayerReadyForSubscriptions = true;

                        // Perform subscription right away if it has been postponed
                        if (_postponedSubscriptionParameters != null)
                        {
                            Subscribe(_postponedSubscriptionParameters.FanInfoCollection, _postponedSubscriptionParameters.Range);
                            // Clearing the request after the replay stops a later ping channel
                            // change from subscribing the same request twice.
                            _postponedSubscriptionParameters = null;
                        }
                    }                    
                }
            }
            catch (System.Exception e)
            {
                // Any failure, such as a value that is not a string sequence, is logged at debug
                // level and swallowed. The readiness flag keeps whatever value it had before the
                // failure.
                MsgLog.LogDebugMessage("FanSubscriptionController: ping channels change failed: " + e);
            }
        }

        void _dataset4DisplayParameter_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
        }


        #endregion

        #endregion


        #region INotifyPropertyChanged Members

        public event ChannelParcelHandler ChannelParcel;
        protected void OnChannelParcel(object sender, ChannelParcelEventArgs eventArgs)
        {
            // Copying the delegate to a local first means a listener that detaches between the
            // null check and the call cannot cause a null call.
            var handler = ChannelParcel;
            if (handler != null) handler(sender, eventArgs);
        }


        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion


        /// <summary>
        /// Holds the arguments of a postponed Subscribe call. The constructor replaces both default
        /// values.
        /// </summary>
        class SubscriptionParameters
        {
            public IEnumerable<IFanDisplayInfo> FanInfoCollection = new List<IFanDisplayInfo>();
            public double Range = 20;

            public SubscriptionParameters(IEnumerable<IFanDisplayInfo> fanInfoCollection, double range)
            {
                FanInfoCollection = fanInfoCollection;
                Range = range;
            }
        }

    }
}
