/*
 * Bridges alarm parameters held by a parameter server to an alarm adapter, and exposes them as
 * typed properties. The constructor builds two proxy sets on the same parameter server. One set
 * holds the track, object and bottom-limit parameters; the other holds bottom alarm state, sound
 * and profile parameters. A change handler is hooked to every proxy. Incoming updates flow from a
 * proxy's ValueChangeEvent through a handler that filters and casts the value, then into a Fire
 * method on SaAlarmAdapter, while property setters write values back through the proxies. Only the
 * client set is subscribed at construction, so SetupSubscription must be called before the server
 * set is subscribed.
 */
namespace Lornevia.ViewManagement.ProcessProxy
{
    using System;
    using Lornevia.CommonAndInterfaces.ManagedInterfaces;
    using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
    using System.Windows.Threading;

    public class SaAlarmSubscriber : ISaAlarmSubscriber
    {
        /// <summary>
        /// Used only in the constructor, to resolve the parameter server that both proxy sets wrap.
        /// </summary>
        private readonly IServiceProvider _integrator;
        /// <summary>
        /// Holds the track and object alarm proxies (only when usePositionObjects is true) and the
        /// two bottom limit proxies; it is subscribed with ServerApplicationPrefix by
        /// SetupSubscription, not by the constructor.
        /// </summary>
        private readonly IParameterProxySet _parameterSetServer;
        /// <summary>
        /// Holds the bottom alarm state, sound and profile proxies; it is subscribed with the fixed
        /// prefix "local" both in the constructor and in SetupSubscription.
        /// </summary>
        private readonly IParameterProxySet _parameterSetClient;
        /// <summary>
        /// Every proxy object is created here, but it is bound to a parameter path only when
        /// Initialize is called in the constructor, and the track and object proxies are bound and
        /// added to a set only when usePositionObjects is true.
        /// </summary>
        private readonly IIntParameterProxy _trackAlarmStateParameterProxy = new IntParameterProxy();
        private readonly IDoubleParameterProxy _trackAlarmLimitParameterProxy = new DoubleParameterProxy();
        private readonly IBoolParameterProxy _trackAlarmAudioIsOnParameterProxy = new BoolParameterProxy();
        private readonly IIntParameterProxy _objectAlarmStateParameterProxy = new IntParameterProxy();
        private readonly IDoubleParameterProxy _objectAlarmLimitParameterProxy = new DoubleParameterProxy();
        private readonly IBoolParameterProxy _objectAlarmAudioIsOnParameterProxy = new BoolParameterProxy();
        private readonly IStringParameterProxy _objectAlarmPingsCausingAlarmsParameterProxy = new StringParameterProxy();
        private readonly IIntParameterProxy _bottomAlarmStateParameterProxy = new IntParameterProxy();
        private readonly IDoubleParameterProxy _bottomAlarmVerticalLimitParameterProxy = new DoubleParameterProxy();
        private readonly IDoubleParameterProxy _bottomAlarmHorizontalLimitParameterProxy = new DoubleParameterProxy();
        private readonly IBoolParameterProxy _bottomAlarmAudioIsOnParameterProxy = new BoolParameterProxy();
        private readonly IStringParameterProxy _bottomProfileActivationParameterProxy = new StringParameterProxy();
        private readonly IStringParameterProxy _bottomProfilesCausingAlarmParameterProxy = new StringParameterProxy();

        public Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Defaults usePositionObjects to true, so the track and object alarm parameters are
        /// included.
        /// </summary>
        public SaAlarmSubscriber(IServiceProvider integrator, Dispatcher dispatcher) : this(integrator, dispatcher, true) { }

        /// <summary>
        /// usePositionObjects decides whether the seven track and object parameters join the server
        /// set; the two bottom limit parameters and the four client parameters are added in either
        /// case.
        /// </summary>
        public SaAlarmSubscriber(IServiceProvider integrator, Dispatcher dispatcher, bool usePositionObjects)
        {
            _integrator = integrator;
            Dispatcher = dispatcher;

            // The adapter is created before any set is subscribed, because every change handler
            // forwards to SaAlarmAdapter and needs it to exist when values arrive.
            SaAlarmAdapter = new SaAlarmAdapter(this);

            Name = "SaAlarmSubscriber";
            Description = "SA9510 Object Alarm Subscriber";

            // Default prefix for the server set; change it before calling SetupSubscription to
            // subscribe that set under another prefix.
            ServerApplicationPrefix = "local";

            // Both sets wrap the same parameter server but are subscribed separately, so the
            // server set can use a different prefix from the client set.
            _parameterSetServer = new ParameterProxySet(ServiceFactory.ParameterServer(_integrator));
            _parameterSetClient = new ParameterProxySet(ServiceFactory.ParameterServer(_integrator));

            if (usePositionObjects)
            {
                // Initialize binds each proxy to its parameter path before it is added to the set.
                _parameterSetServer.Add(_trackAlarmStateParameterProxy.Initialize("PositionObjectsManager/TrackAlarmState"));
                _parameterSetServer.Add(_trackAlarmLimitParameterProxy.Initialize("PositionObjectsManager/TrackAlarmLimit"));
                _parameterSetServer.Add(_trackAlarmAudioIsOnParameterProxy.Initialize("PositionObjectsManager/EnableTrackMessageSound"));

                _parameterSetServer.Add(_objectAlarmStateParameterProxy.Initialize("PositionObjectsManager/ObjectAlarmState"));
                _parameterSetServer.Add(_objectAlarmLimitParameterProxy.Initialize("PositionObjectsManager/ObjectAlarmLimit"));
                _parameterSetServer.Add(_objectAlarmAudioIsOnParameterProxy.Initialize("PositionObjectsManager/EnableObjectMessageSound"));
                _parameterSetServer.Add(_objectAlarmPingsCausingAlarmsParameterProxy.Initialize("PositionObjectsManager/PingsCausingAlarms"));
            }

            _parameterSetServer.Add(_bottomAlarmVerticalLimitParameterProxy.Initialize("BottomAlarmManager/VerticalAlarmLimit"));
            _parameterSetServer.Add(_bottomAlarmHorizontalLimitParameterProxy.Initialize("BottomAlarmManager/HorizontalAlarmLimit"));

            // The bottom state, sound and profile parameters go to the client set, the only set
            // the constructor subscribes.
            _parameterSetClient.Add(_bottomAlarmStateParameterProxy.Initialize("BottomAlarmClient/BottomAlarmState"));
            _parameterSetClient.Add(_bottomAlarmAudioIsOnParameterProxy.Initialize("BottomAlarmClient/EnableMessageSound"));
            _parameterSetClient.Add(_bottomProfileActivationParameterProxy.Initialize("BottomAlarmClient/BottomProfileAlarmActivation"));
            _parameterSetClient.Add(_bottomProfilesCausingAlarmParameterProxy.Initialize("BottomAlarmClient/BottomProfilesCausingAlarm"));

            // Handlers are attached to all thirteen proxies, including the track and object ones
            // that were not added to any set when usePositionObjects is false.
            _trackAlarmStateParameterProxy.ValueChangeEvent += TrackAlarmStateParameterProxyValueChangeEvent;
            _trackAlarmLimitParameterProxy.ValueChangeEvent += TrackAlarmLimitParameterProxyValueChangeEvent;
            _trackAlarmAudioIsOnParameterProxy.ValueChangeEvent += TrackAlarmAudioIsOnParameterProxyValueChangeEvent;

            _objectAlarmStateParameterProxy.ValueChangeEvent += ObjectAlarmStateParameterProxyValueChangeEvent;
            _objectAlarmLimitParameterProxy.ValueChangeEvent += ObjectAlarmLimitParameterProxyValueChangeEvent;
            _objectAlarmAudioIsOnParameterProxy.ValueChangeEvent += ObjectAlarmAudioIsOnParameterProxyValueChangeEvent;
            _objectAlarmPingsCausingAlarmsParameterProxy.ValueChangeEvent += ObjectAlarmPingsCausingAlarmsParameterProxyValueChangeEvent;

            _bottomAlarmVerticalLimitParameterProxy.ValueChangeEvent += BottomAlarmVerticalLimitParameterProxyValueChangeEvent;
            _bottomAlarmHorizontalLimitParameterProxy.ValueChangeEvent += BottomAlarmHorizontalLimitParameterProxyValueChangeEvent;

            _bottomAlarmStateParameterProxy.ValueChangeEvent += BottomAlarmStateParameterProxyValueChangeEvent;
            _bottomAlarmAudioIsOnParameterProxy.ValueChangeEvent += BottomAlarmAudioIsOnParameterProxyValueChangeEvent;
            _bottomProfileActivationParameterProxy.ValueChangeEvent += BottomProfileActivationParameterProxyValueChangeEvent;
            _bottomProfilesCausingAlarmParameterProxy.ValueChangeEvent += BottomProfilesCausingAlarmParameterProxyValueChangeEvent;

            // Subscribes only the client set; the server set is first subscribed in
            // SetupSubscription.
            _parameterSetClient.Subscribe("local");
        }

        /// <summary>
        /// Forwards the list of bottom profiles causing an alarm. Like every handler here, it
        /// ignores null values and any change type other than Update, and casts the value to the
        /// type the adapter expects.
        /// </summary>
        private void BottomProfilesCausingAlarmParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null) return;
            if (args.changeType == ParameterProxy.ChangeType.Update)
            {
                SaAlarmAdapter.FireOnBottomProfilesCausingAlarmChange((string)args.parameterValue);
            }
        }

        private void BottomProfileActivationParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null) return;
            if (args.changeType == ParameterProxy.ChangeType.Update)
            {
                SaAlarmAdapter.FireOnBottomAlarmProfileActivationChange((string)args.parameterValue);
            }
        }

        private void BottomAlarmAudioIsOnParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null) return;
            if (args.changeType == ParameterProxy.ChangeType.Update)
            {
                // The sound flag arrives as a boxed int, not a bool: 1 gives true and any other
                // number, such as 0 or 2, gives false. The unboxing cast throws
                // InvalidCastException if the boxed value is of another type.
                bool parameterIsOn = (int)args.parameterValue == 1;
                SaAlarmAdapter.FireOnBottomAlarmAudioOnChange(parameterIsOn);
            }
        }

        private void ObjectAlarmAudioIsOnParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null) return;
            if (args.changeType == ParameterProxy.ChangeType.Update)
            {
                // Same rule as the bottom sound handler: only the int 1 means on.
                bool parameterIsOn = (int)args.parameterValue == 1;
                SaAlarmAdapter.FireOnObjectAlarmAudioOnChange(parameterIsOn);
            }
        }

        private void ObjectAlarmPingsCausingAlarmsParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null) return;
            if (args.changeType == ParameterProxy.ChangeType.Update)
            {
                SaAlarmAdapter.FireOnObjectAlarmPingsCausingAlarmsChange((string)args.parameterValue);
            }
        }

        private void TrackAlarmAudioIsOnParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null) return;
            if (args.changeType == ParameterProxy.ChangeType.Update)
            {
                // Same rule as the bottom sound handler: only the int 1 means on.
                bool parameterIsOn = (int)args.parameterValue == 1;
                SaAlarmAdapter.FireOnTrackAlarmAudioOnChange(parameterIsOn);
            }
        }

        private void BottomAlarmHorizontalLimitParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null) return;
            if (args.changeType == ParameterProxy.ChangeType.Update)
            {
                // The unboxing cast needs a boxed double; a boxed int or float here would throw
                // InvalidCastException.
                SaAlarmAdapter.FireOnBottomAlarmHorizontalLimitChange( (double)args.parameterValue);
            }
        }

        private void BottomAlarmVerticalLimitParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null) return;
            if (args.changeType == ParameterProxy.ChangeType.Update)
            {
                SaAlarmAdapter.FireOnBottomAlarmVerticalLimitChange( (double)args.parameterValue);
            }
        }

        private void BottomAlarmStateParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null) return;
            if (args.changeType == ParameterProxy.ChangeType.Update)
            {
                // The boxed state value is unboxed straight to SaAlarmState, matching how the
                // getters cast the int from GetValue.
                SaAlarmAdapter.FireOnBottomAlarmChange((SaAlarmState)args.parameterValue);
            }
        }

        private void ObjectAlarmLimitParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null) return;
            if (args.changeType == ParameterProxy.ChangeType.Update)
            {
                SaAlarmAdapter.FireOnObjectAlarmLimitChange((double)args.parameterValue);
            }
        }

        private void ObjectAlarmStateParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null) return;
            if (args.changeType == ParameterProxy.ChangeType.Update)
            {
                SaAlarmAdapter.FireOnObjectAlarmChange((SaAlarmState)args.parameterValue);
            }
        }

        private void TrackAlarmLimitParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null) return;
            if (args.changeType == ParameterProxy.ChangeType.Update)
            {
                SaAlarmAdapter.FireOnTrackAlarmLimitChange((double)args.parameterValue);
            }
        }

        private void TrackAlarmStateParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null) return;
            if (args.changeType == ParameterProxy.ChangeType.Update)
            {
                SaAlarmAdapter.FireOnTrackAlarmChange((SaAlarmState)args.parameterValue );
            }
        }

        /// <summary>
        /// Prefix for the server set in SetupSubscription; the constructor sets it to "local".
        /// </summary>
        public string ServerApplicationPrefix { get; set; }



        /// <summary>
        /// Receives every forwarded change; the internal setter lets code in the same assembly
        /// replace the adapter created by the constructor.
        /// </summary>
        public ISaAlarmAdapter SaAlarmAdapter { get; internal set; }

        /// <summary>
        /// Resubscribes both sets: the server set under the current ServerApplicationPrefix and the
        /// client set under "local". Unsubscribing first means each call starts from no
        /// subscription, for example after the prefix has changed.
        /// </summary>
        public void SetupSubscription()
        {
            _parameterSetServer.Unsubscribe();
            _parameterSetServer.Subscribe(ServerApplicationPrefix);
            _parameterSetClient.Unsubscribe();
            _parameterSetClient.Subscribe("local");
        }

        public void CloseAllSubscriptions()
        {
        }

        #region Implementation of ISaAlarmOperation

        /// <summary>
        /// Alarm states are stored as ints in their parameters, so the getter casts the int back to
        /// SaAlarmState and the setter casts the enum to int.
        /// </summary>
        public SaAlarmState TrackAlarmState
        {
            get
            {
                return (SaAlarmState)_trackAlarmStateParameterProxy.GetValue();
            }
            set
            {
                // Each setter writes the value with SetValue and then calls AcceptChanges on the
                // same proxy; a new setter should keep this pair and this order.
                _trackAlarmStateParameterProxy.SetValue((int)value);
                _trackAlarmStateParameterProxy.AcceptChanges();
            }

        }

        public SaAlarmState ObjectAlarmState
        {
            get
            {
                return (SaAlarmState)_objectAlarmStateParameterProxy.GetValue();
            }
            set
            {
                _objectAlarmStateParameterProxy.SetValue((int)value);
                _objectAlarmStateParameterProxy.AcceptChanges();
            }

        }

        public SaAlarmState BottomAlarmState
        {
            get
            {
                return (SaAlarmState)_bottomAlarmStateParameterProxy.GetValue();
            }
            set
            {
                _bottomAlarmStateParameterProxy.SetValue((int)value);
                _bottomAlarmStateParameterProxy.AcceptChanges();
            }

        }

        public double TrackAlarmLimit
        {
            get
            {
                return _trackAlarmLimitParameterProxy.GetValue();
            }
            set
            {
                _trackAlarmLimitParameterProxy.SetValue(value);
                _trackAlarmLimitParameterProxy.AcceptChanges();
            }

        }

        public double ObjectAlarmLimit
        {
            get
            {
                return _objectAlarmLimitParameterProxy.GetValue();
            }
            set
            {
                _objectAlarmLimitParameterProxy.SetValue(value);
                _objectAlarmLimitParameterProxy.AcceptChanges();
            }

        }

        public double BottomAlarmVerticalLimit
        {
            get
            {
                return _bottomAlarmVerticalLimitParameterProxy.GetValue();
            }
            set
            {
                _bottomAlarmVerticalLimitParameterProxy.SetValue(value);
                _bottomAlarmVerticalLimitParameterProxy.AcceptChanges();
            }

        }

        public double BottomAlarmHorizontalLimit
        {
            get
            {
                return _bottomAlarmHorizontalLimitParameterProxy.GetValue();
            }
            set
            {
                _bottomAlarmHorizontalLimitParameterProxy.SetValue(value);
                _bottomAlarmHorizontalLimitParameterProxy.AcceptChanges();
            }
        }

        public string BottomProfileActivation
        {
            get
            {
                return _bottomProfileActivationParameterProxy.GetValue();
            }
            set
            {
                _bottomProfileActivationParameterProxy.SetValue(value);
                _bottomProfileActivationParameterProxy.AcceptChanges();
            }
        }


        /// <summary>
        /// Has no setter, so this class only reads the pings value and reports its changes through
        /// the handler.
        /// </summary>
        public string ObjectAlarmPingsCausingAlarms
        {
            get
            {
                return _objectAlarmPingsCausingAlarmsParameterProxy.GetValue();
            }
        }

        /// <summary>
        /// The setter passes a bool, while the change handler for the same parameter reads the
        /// value as a boxed int, with 1 meaning on.
        /// </summary>
        public bool AudioAlarmForTracksIsOn
        {
            get
            {
                return _trackAlarmAudioIsOnParameterProxy.GetValue();
            }
            set
            {
                _trackAlarmAudioIsOnParameterProxy.SetValue(value);
                _trackAlarmAudioIsOnParameterProxy.AcceptChanges();
            }
        }

        public bool AudioAlarmForObjectsIsOn
        {
            get
            {
                return _objectAlarmAudioIsOnParameterProxy.GetValue();
            }
            set
            {
                _objectAlarmAudioIsOnParameterProxy.SetValue(value);
                _objectAlarmAudioIsOnParameterProxy.AcceptChanges();
            }
        }

        public bool AudioAlarmForBottomsIsOn
        {
            get
            {
                return _bottomAlarmAudioIsOnParameterProxy.GetValue();
            }
            set
            {
                _bottomAlarmAudioIsOnParameterProxy.SetValue(value);
                _bottomAlarmAudioIsOnParameterProxy.AcceptChanges();
            }
        }

        #endregion

        #region Implementation of IComponentInfo

        public string Name { get; set; }

        public int Id { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// There are no child components: Children and GetChildByName both return null rather than
        /// an empty result, so callers must test for null.
        /// </summary>
        public System.Collections.IEnumerable Children { get { return null; } }

        public object GetChildByName(string child)
        {
            return null;
        }

        #endregion

    }
}
