/*
 * Mirrors the vessel's navigation and motion values from a parameter server and republishes them
 * as .NET events. The constructor stores the proxy manager and follows its source-application
 * changes. SetupParameters must then run: it creates one proxy per vessel parameter path, gathers
 * them in a single proxy set, wires their change handlers and subscribes the set to the current
 * source. The handlers turn updates into PropertyChanged notifications, paired latitude/longitude
 * events, ping-position events passed through Helpers.ToRadians, and motion snapshots. The getters
 * read the proxies directly and fall back to 0.0 when a value is invalid.
 */
using System;
using System.Linq;

using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
using System.Collections.Concurrent;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.Object;

using Lornevia.CommonAndInterfaces.GeoTransform;

namespace Lornevia.ViewManagement.ProcessProxy.Utils
{
    public class OwnShip : IOwnShip, System.ComponentModel.INotifyPropertyChanged
    {
        internal DoubleArrayParameterProxy _vesselPingPositionParameter = null;
        internal IDoubleParameterProxy _longitudeParameter = null;
        internal IDoubleParameterProxy _vesselDepthParameter = null;
        internal IDoubleParameterProxy _vesselHeaveParameter = null;
        internal IDoubleParameterProxy _transduserOffsetX = null;
        internal IDoubleParameterProxy _transduserOffsetY = null;
        internal IDoubleParameterProxy _transduserOffsetZ = null;
        /// <summary>
        /// This single set holds the subscription for all eleven proxies and is moved between
        /// sources by ActiveSourceApplicationChanged.
        /// </summary>
        private IParameterProxySet _serverParameterProxySet = null;
        internal IDoubleParameterProxy _vesselMruHeadingParameter = null;
        internal IDoubleParameterProxy _vesselRollParameter = null;
        internal IDoubleParameterProxy _vesselPitchParameter = null;
        /// <summary>
        /// Last depth reported through PropertyChanged, used only to suppress repeat notifications;
        /// it starts at 0.0.
        /// </summary>
        private double _vesselDepth = 0.0;
        private DoubleParameterProxy _vesselLatitudeParameter = null;
        private DoubleParameterProxy _vesselLongitudeParameter = null;
        /// <summary>
        /// double.MinValue in either field means no value for that half has arrived since the last
        /// paired lat/long event.
        /// </summary>
        private double _vesselLatitude = double.MinValue;
        private double _vesselLongitude = double.MinValue;

        /// <summary>
        /// OwnShip Constructor
        /// </summary>
        /// <param name="processProxyManager"></param>
        public OwnShip(IProcessProxyManager processProxyManager)
        {
            // With a null manager nothing is stored and no source-change handler is attached, so
            // ApplicationSourceName stays null and ParameterServer later yields null.
            if (processProxyManager != null)
            {
                ProcessProxyManager = processProxyManager;
                // Subscriptions target the source named "local" until the manager reports another
                // one.
                ApplicationSourceName = "local";
                ProcessProxyManager.ActiveSourceApplicationChanged += ActiveSourceApplicationChanged;
            }
        }

        /// <summary>
        /// Builds the vessel parameters and subscribes them to the source application.
        /// </summary>
        internal void SetupParameters()
        {
            // Each call builds fresh proxies. The Roll, Pitch, Heave, Heading and ping-position
            // getters dereference these fields without a null check, so this must run before they
            // are read.
            _vesselPingPositionParameter = new DoubleArrayParameterProxy();
            _vesselLatitudeParameter = new DoubleParameterProxy();
            _vesselLongitudeParameter = new DoubleParameterProxy();
            _vesselDepthParameter = new DoubleParameterProxy();
            _vesselHeaveParameter = new DoubleParameterProxy();
            _vesselMruHeadingParameter = new DoubleParameterProxy();
            _vesselRollParameter = new DoubleParameterProxy();
            _vesselPitchParameter = new DoubleParameterProxy();
            _transduserOffsetX = new DoubleParameterProxy();
            _transduserOffsetY = new DoubleParameterProxy();
            _transduserOffsetZ = new DoubleParameterProxy();

            // Each proxy is initialized with its parameter path and added to one set bound to the
            // manager's parameter server, so all of them subscribe and unsubscribe together.
            _serverParameterProxySet = new ParameterProxySet(ParameterServer);
            _serverParameterProxySet.Add(_vesselPingPositionParameter.Initialize("Vessel/PingPosition"));
            _serverParameterProxySet.Add(_vesselLatitudeParameter.Initialize("Vessel/Latitude"));
            _serverParameterProxySet.Add(_vesselLongitudeParameter.Initialize("Vessel/Longitude"));
            _serverParameterProxySet.Add(_vesselDepthParameter.Initialize("Vessel/Depth"));
            _serverParameterProxySet.Add(_vesselHeaveParameter.Initialize("Vessel/Heave"));
            _serverParameterProxySet.Add(_vesselMruHeadingParameter.Initialize("Vessel/MruHeading"));
            _serverParameterProxySet.Add(_vesselRollParameter.Initialize("Vessel/Roll"));
            _serverParameterProxySet.Add(_vesselPitchParameter.Initialize("Vessel/Pitch"));
            _serverParameterProxySet.Add(_transduserOffsetX.Initialize("Vessel/TransducerOffsetX"));
            _serverParameterProxySet.Add(_transduserOffsetY.Initialize("Vessel/TransducerOffsetY"));
            _serverParameterProxySet.Add(_transduserOffsetZ.Initialize("Vessel/TransducerOffsetZ"));

            // The handlers are attached before the set subscribes, so any updates that arrive once
            // it is subscribed find them in place.
            _vesselPingPositionParameter.ValueChangeEvent += VesselPingPositionValueChangeEvent;
            _vesselLatitudeParameter.ValueChangeEvent += VesselLatitudeChangedEvent;
            _vesselLongitudeParameter.ValueChangeEvent += VesselLongitudeChangedEvent;
            _vesselDepthParameter.ValueChangeEvent += VesselDepthParameter_ValueChangeEvent;
            _vesselHeaveParameter.ValueChangeEvent += OnDataChangeHeaveCallback;
            _vesselMruHeadingParameter.ValueChangeEvent += OnDataChangeHeadingCallback;
            _vesselRollParameter.ValueChangeEvent += OnDataChangeRollCallback;
            _vesselPitchParameter.ValueChangeEvent += OnDataChangePitchCallback;
            _transduserOffsetX.ValueChangeEvent += OnDataChangeTransducerOffsetXCallback;
            _transduserOffsetY.ValueChangeEvent += OnDataChangeTransducerOffsetYCallback;
            _transduserOffsetZ.ValueChangeEvent += OnDataChangeTransducerOffsetZCallback;

            // Uses ApplicationSourceName, which ActiveSourceApplicationChanged may already have
            // changed before this runs.
            _serverParameterProxySet.Subscribe(ApplicationSourceName);
        }

        /// <summary>
        /// Latitude and longitude arrive as separate updates. This handler and the longitude
        /// handler each buffer their value, raise VesselLatLongUpdateEvent only once both are
        /// present, then reset both to the sentinel. Example: latitude 1.05 arrives while longitude
        /// is still MinValue, so nothing fires; longitude 0.18 then arrives, and one event carries
        /// (1.05, 0.18). A second latitude arriving before any longitude overwrites the first.
        /// Values are passed on as read, with no conversion.
        /// </summary>
        private void VesselLatitudeChangedEvent(Object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            _vesselLatitude = _vesselLatitudeParameter.GetValue();
            if (_vesselLongitude != Double.MinValue)
            {
                OnVesselLatLongUpdateEvent(new LatLongEventArgs(_vesselLatitude, _vesselLongitude));
                _vesselLatitude = _vesselLongitude = Double.MinValue;
            }
        }

        /// <summary>
        /// Mirrors the latitude handler: whichever half arrives second raises the paired event.
        /// </summary>
        private void VesselLongitudeChangedEvent(Object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            _vesselLongitude = _vesselLongitudeParameter.GetValue();
            if (_vesselLatitude != Double.MinValue)
            {
                OnVesselLatLongUpdateEvent(new LatLongEventArgs(_vesselLatitude, _vesselLongitude));
                _vesselLatitude = _vesselLongitude = Double.MinValue;
            }
        }

        /// <summary>
        /// Notifies only when the value differs from the cached one; because the cache starts at
        /// 0.0, a first depth of exactly 0.0 raises nothing.
        /// </summary>
        private void VesselDepthParameter_ValueChangeEvent(Object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (_vesselDepthParameter.GetValue() != _vesselDepth)
            {
                _vesselDepth = _vesselDepthParameter.GetValue();

                OnPropertyChanged("Depth");
            }
        }

         ///// <summary>
         ///// VesselPingPositionValueChangeEvent
         ///// </summary>
        internal void VesselPingPositionValueChangeEvent(Object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            // The cast throws if the payload is a non-null value of another type; a null payload,
            // or an array not exactly two long, is ignored.
            double[] vesselPingPosition = (double[])args.parameterValue;
            if ((vesselPingPosition != null) && (vesselPingPosition.Length == 2))
            {
                // Element 0 is taken as latitude and element 1 as longitude, and both go through
                // Helpers.ToRadians before PingLatLongUpdateEvent; the PingLatitude and
                // PingLongitude getters return the stored values unconverted.
                LatLongEventArgs latLongEvent = new LatLongEventArgs(Helpers.ToRadians(vesselPingPosition.First()),
                    Helpers.ToRadians(vesselPingPosition.Last()));
                OnLatLongUpdate(latLongEvent);
            }
        }

        /// <summary>
        /// SendUpdateMotionDataEvent
        /// </summary>
        private void SendUpdateMotionDataEvent()
        {
            // call the OnMotionDataUpdateEvent
            MotionDataEventArgs motionDataEvent = new MotionDataEventArgs(Roll, Pitch, Heave, Heading);
            // Each snapshot carries all four motion values read through their getters, so a change
            // to one still reports the other three, with 0.0 for any invalid proxy.
            OnMotionDataUpdateEvent(motionDataEvent);
        }

        /// <summary>
        /// ActiveSourceApplicationChanged
        /// </summary>
        /// <param name="applicationsourcename"></param>
        private void ActiveSourceApplicationChanged(string applicationsourcename)
        {
            // The name is stored first, so a later SetupParameters subscribes to the new source
            // even when the set is not yet valid.
            ApplicationSourceName = applicationsourcename;

            // unsubscribe from the previous source application first
            if (_serverParameterProxySet.IsValid())
            {
                // Unsubscribe followed by Subscribe moves the whole set from the previous source
                // to the new one.
                _serverParameterProxySet.Unsubscribe();

                // subscribe to the new source application
                _serverParameterProxySet.Subscribe(applicationsourcename);
            }
        }

        public double PingLatitude
        {
            get
            {
                // Returns element 0 as stored, or 0.0 when the array is null or not exactly two
                // long; PingLongitude does the same with element 1.
                double[] vesselPingPosition = _vesselPingPositionParameter.GetValue();


                if ((vesselPingPosition != null) && (vesselPingPosition.Length == 2))
                {               
                    return vesselPingPosition.First();   
                }
                
                return 0.0;
            }
        }

        public double PingLongitude
        {
            get
            {
                double[] vesselPingPosition = _vesselPingPositionParameter.GetValue();


                if ((vesselPingPosition != null) && (vesselPingPosition.Length == 2))
                {
                    return vesselPingPosition.Last();
                }

                return 0.0;
            }
        }

        public double Roll
        {
            get
            {
                // Roll, Pitch, Heave and Heading return 0.0 while their proxy reports invalid, and
                // motion snapshots carry that same 0.0.
                if (_vesselRollParameter.IsValid() == true)
                {
                    return _vesselRollParameter.GetValue();
                }
                return 0.0;
            }
        }

        public double Pitch
        {
            get
            {
                if (_vesselPitchParameter.IsValid() == true)
                {
                    return _vesselPitchParameter.GetValue();
                }
                return 0.0;
            }
        }

        public double Heave
        {
            get
            {
                if (_vesselHeaveParameter.IsValid() == true)
                {
                    return _vesselHeaveParameter.GetValue();
                }
                return 0.0;
            }
        }

        public double Heading
        {
            get
            {
                if (_vesselMruHeadingParameter.IsValid() == true)
                {
                    return _vesselMruHeadingParameter.GetValue();
                }
                return 0.0;
            }
        }

        public double TransduserOffsetX
        {
            get
            {
                // The transducer offsets and Depth also accept a null field, returning 0.0 before
                // SetupParameters has run.
                if ((_transduserOffsetX != null) && (_transduserOffsetX.IsValid() == true))
                {
                    return _transduserOffsetX.GetValue();
                }
                return 0.0;
            }
        }

        public double TransduserOffsetY
        {
            get
            {
                if ((_transduserOffsetY != null) && (_transduserOffsetY.IsValid() == true))
                {
                    return _transduserOffsetY.GetValue();
                }
                return 0.0;
            }
        }

        public double TransduserOffsetZ
        {
            get
            {
                if ((_transduserOffsetZ != null) && (_transduserOffsetZ.IsValid() == true))
                {
                    return _transduserOffsetZ.GetValue();
                }
                return 0.0;
            }
        }

        #region Interface Implementation

        public double Depth
        {
            get 
            {
                // Reads the proxy itself, not the _vesselDepth cache.
                if ((_vesselDepthParameter != null) && (_vesselDepthParameter.IsValid() == true))
                {
                    return _vesselDepthParameter.GetValue();
                }
                return 0.0;
            }
        }


        /// <summary>
        /// Private, and resolved through the manager on every read; it is null when the constructor
        /// received no manager, and SetupParameters builds the proxy set on it.
        /// </summary>
        IParameterServerDN ParameterServer
        {
            get
            {
                if (ProcessProxyManager != null)
                    return ProcessProxyManager.ParameterServer;
                else
                    return null;
            }
        }

        #endregion
        #region VesselLatLongUpdateEvent
        public event EventHandler<LatLongEventArgs> VesselLatLongUpdateEvent;
        /// <summary>
        /// Source application the proxy set subscribes to; it starts as "local" when a manager is
        /// supplied.
        /// </summary>
        protected string ApplicationSourceName { get; set; }
        protected IProcessProxyManager ProcessProxyManager { get; set; }
        
        public void OnVesselLatLongUpdateEvent(LatLongEventArgs e)
        {
            // Copying the delegate to a local keeps a concurrent unsubscribe from nulling it
            // between the check and the call; the other raisers use the same pattern.
            EventHandler<LatLongEventArgs> handler = VesselLatLongUpdateEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region PingLatLongUpdateEvent
        /// <summary>
        /// Raised from ping-position updates, with both coordinates passed through
        /// Helpers.ToRadians.
        /// </summary>
        public event EventHandler<LatLongEventArgs> PingLatLongUpdateEvent;

        // LatLongEventArgs to update the ping latlong.
        protected virtual void OnLatLongUpdate(LatLongEventArgs e)
        {
            EventHandler<LatLongEventArgs> handler = PingLatLongUpdateEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region MotionDataUpdateEvent
        /// <summary>
        /// Raised after any change to roll, pitch, heave or heading, always following that
        /// property's PropertyChanged.
        /// </summary>
        public event EventHandler<MotionDataEventArgs> MotionDataUpdateEvent;

        protected virtual void OnMotionDataUpdateEvent(MotionDataEventArgs e)
        {
            EventHandler<MotionDataEventArgs> handler = MotionDataUpdateEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers pass string literals that must match the property names exactly, including the
        /// TransduserOffset spelling, so renaming a property means changing these strings.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region Parameter Callbacks

        /// <summary>
        /// Each motion callback first notifies its own property, then sends a combined snapshot
        /// through SendUpdateMotionDataEvent.
        /// </summary>
        private void OnDataChangeHeaveCallback(Object sender, ParameterProxy.ValueChangeEventArgs e)
        {
            OnPropertyChanged("Heave");

            // call the OnMotionDataUpdateEvent
            SendUpdateMotionDataEvent();
        }

        private void OnDataChangeHeadingCallback(Object sender, ParameterProxy.ValueChangeEventArgs e)
        {
            OnPropertyChanged("Heading");

            // call the OnMotionDataUpdateEvent
            SendUpdateMotionDataEvent();
        }

        private void OnDataChangeRollCallback(Object sender, ParameterProxy.ValueChangeEventArgs e)
        {
            OnPropertyChanged("Roll");

            // call the OnMotionDataUpdateEvent
            SendUpdateMotionDataEvent();
        }
        private void OnDataChangePitchCallback(Object sender, ParameterProxy.ValueChangeEventArgs e)
        {
            OnPropertyChanged("Pitch");

            // call the OnMotionDataUpdateEvent
            SendUpdateMotionDataEvent();
        }
        #endregion

        /// <summary>
        /// Transducer offset changes only raise PropertyChanged and take part in no motion or
        /// position event.
        /// </summary>
        private void OnDataChangeTransducerOffsetXCallback(Object sender, ParameterProxy.ValueChangeEventArgs e)
        {
            OnPropertyChanged("TransduserOffsetX");
        }

        private void OnDataChangeTransducerOffsetYCallback(Object sender, ParameterProxy.ValueChangeEventArgs e)
        {
            OnPropertyChanged("TransduserOffsetY");
        }

        private void OnDataChangeTransducerOffsetZCallback(Object sender, ParameterProxy.ValueChangeEventArgs e)
        {
            OnPropertyChanged("TransduserOffsetZ");
        }
    } // OwnShip class
} // Lornevia.ViewManagement.ProcessProxy.Utils
