/*
 * Connects views to the process side of the system as a single component instance, which a second
 * construction refuses. Lazily created adapters wrap subscribers that are recorded in lists. Each
 * source application change re-points those subscribers and the parameter proxies at the new
 * application's unique name. OnAcquireServices binds parameter proxies for operation mode and ping
 * execution and turns their value changes into events. OnStart subscribes them under the "Local"
 * prefix and registers for source-change and palette notifications, and OnStop undoes that.
 * ServiceLocator is a small registry mapping a type to one stored service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Lornevia.CommonAndInterfaces.Interop.Object;
using Lornevia.CommonAndInterfaces.Interop.PaletteControl;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.ProcessingManagement;
using Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement;
using Lornevia.ViewManagement.ProcessProxy.Utils;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility;
using Lornevia.CommonAndInterfaces.Utility.Parameter.Provider;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
using System.Windows.Threading;
using NLog;

namespace Lornevia.ViewManagement.ProcessProxy
{
    /// <summary>
    /// Implementation of an <see cref="ParameterProviderComponent"/> <see cref="IProcessProxyManager"/>.
    /// It is used to retrieve data from the process part of the system.
    /// <para>There are adapter classes wrapping the remote services calls.</para>
    /// 
    /// </summary>
    public class ProcessProxyManager : ParameterProviderComponent, IProcessProxyManager, IDataSourceObserver2, IDataSourceObserver
    {
        /// <summary>
        /// Prefix used when subscribing the parameter proxy set at start, before any source
        /// application change supplies a remote application's unique name.
        /// </summary>
        private const string ServerApplicationPrefix = "Local";
        /// <summary>
        /// Set by the first constructor call; every later construction throws, so Instance always
        /// returns that first object.
        /// </summary>
        private static ProcessProxyManager _instance;
        /// <summary>
        /// Subscriber lists are kept so NotifySubscribersActiveSourceApplicationChanged can
        /// re-point every adapter created so far; each Get*Adapter call appends, so a subscriber
        /// passed twice is re-subscribed twice.
        /// </summary>
        private readonly List<IPositionObjectsSubscriber> _positionObjectsAdapterList = new List<IPositionObjectsSubscriber>();
        private readonly List<IOnOffSubscriber> _onOffAdapterList = new List<IOnOffSubscriber>();
        private readonly List<ISaAlarmSubscriber> _saAlarmAdapterList = new List<ISaAlarmSubscriber>();
        /// <summary>
        /// Registered in SetupParameters as "MaximumSignalValue" with a default of 40.0.
        /// </summary>
        private readonly DoubleParameter _maximumSignalValue = new DoubleParameter();
        /// <summary>
        /// Bound to "SystemManager/OperationMode" in OnAcquireServices; its string value drives
        /// GetOperationMode and OperationParameterValueChangeEvent.
        /// </summary>
        private readonly StringParameterProxy _operationParameter = new StringParameterProxy();
        private IServiceLocator2 _serviceLocator = new ServiceLocator();
        private IPositionObjectsAdapter _positionObjectsAdapter;
        private ISaAlarmAdapter _saAlarmAdapter;
        /// <summary>
        /// One on/off adapter per name; the capacity of 2 only presizes the dictionary and does not
        /// limit how many names can be added.
        /// </summary>
        private readonly Dictionary<string, IOnOffAdapter> _onOffAdapters = new Dictionary<string, IOnOffAdapter>(2);
        /// <summary>
        /// Null until OnAcquireServices runs, which is why OnStart and OnStop check it before
        /// subscribing or unsubscribing.
        /// </summary>
        private ParameterProxySet _parameterProxySet;
        private readonly OwnShip _ownShip;
        private PingInfoController _pingInfoController;
        private PaletteSubscriber _paletteSubscriber;
        private ParameterProxy _pingExecutedParameter;

        /// <summary>
        /// Constructor made public due to the Invoker in the ComponentManager that will create the constructor at run-time
        /// </summary>
        public ProcessProxyManager()
        {
            // Guards the singleton: constructing a second instance throws instead of replacing the
            // first.
            if (_instance != null)
            {
                throw new ArgumentException("Constructor already called once. Access through the Instance method!");
            }
            _instance = this;
            ComponentName = "View Proxy Manager";
            ComponentDescription = "Proxy/adapter between the Process and the views";
            _ownShip = new OwnShip(this);
            _pingInfoController = new PingInfoController(this);
            // Captures the constructing thread's dispatcher; every subscriber created by the
            // adapter methods is given this dispatcher.
            Dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Chains to the parameterless constructor so the singleton check and field setup run
        /// before Integrator is assigned.
        /// </summary>
        public ProcessProxyManager(IServiceProvider integrator)
            : this()
        {
            Integrator = integrator;
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        /// <exception cref="ArgumentException">If the constructor have not been called.</exception>
        public static ProcessProxyManager Instance
        {
            get
            {
                // Instance never creates the object itself; a component manager must have run a
                // constructor first.
                if (_instance == null)
                {
                    throw new ArgumentException("This class must be started by the Component Manager.");
                }
                return _instance;
            }
        }

        #region Implementation of IProcessProxyManager

        public IServiceLocator2 ServiceLocator
        {
            get { return _serviceLocator; }
        }

        /// <summary>
        /// Gets the integrator.
        /// </summary>
        /// <value>The integrator.</value>
        public IServiceProvider Integrator
        {
            get { return base.Integrator; }
            protected set
            {
                base.Integrator = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="IParameterServerDN"/>.
        /// </summary>
        /// <value>The parameter server.</value>
        public IParameterServerDN ParameterServer
        {
            // Resolved through ServiceFactory on every access using the current Integrator, so it
            // depends on Integrator having been set.
            get { return ServiceFactory.ParameterServer(Integrator); }
        }

        /// <summary>
        /// Gets the skin manager.
        /// </summary>
        /// <value>The skin manager.</value>
        public ISkinManager SkinManager
        {
            get { return ServiceFactory.SkinManager(Integrator); }
        }
        
        /// <summary>
        /// Gets the Palette Manager.
        /// </summary>
        /// <value>The palette manager.</value>
        public IPaletteManager PaletteManager
        {
            get { return ServiceFactory.PaletteManager(Integrator); }
        }

        ///<summary>
        /// Gets the Bottom Profile Manager.
        ///</summary>
        ///<value>The bottom profile manager.</value>
        public IProcessedDataPublisher BottomProfileManager
        {
            get { return ServiceFactory.BottomProfileManager(Integrator); }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return ComponentName; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return ComponentDescription; }
        }

        /// <summary>
        /// Gets the own ship.
        /// </summary>
        /// <value>The own ship.</value>
        public IOwnShip OwnShip
        {
            get { return _ownShip; }
        }

        public event EventHandler<PingInfoEventArgs> PingInfoEvent;

        internal void OnPingInfoEvent(PingInfoEventArgs e)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a null invocation; the other raise methods
            // follow the same pattern.
            EventHandler<PingInfoEventArgs> ev = PingInfoEvent;
            if (ev != null) ev(this, e);
        }

        public event EventHandler<PaletteEventArgs> PaletteEvent;

        internal void OnPaletteEvent(PaletteEventArgs e)
        {
            EventHandler<PaletteEventArgs> ev = PaletteEvent;
            if (ev != null) ev(this, e);
        }

        public event EventHandler PingExecuting;

        /// <summary>
        /// Called from PingExecutedParameter_ValueChangeEvent just before OnPingExecuted, so
        /// PingExecuting subscribers always run ahead of PingExecuted subscribers for the same
        /// change.
        /// </summary>
        public void OnPingExecuting()
        {
            _loggerForTiming.Debug("PingeExecuting fired. PingNumber has just been updated");
            var ev = PingExecuting;
            if (ev != null)
                ev(this, EventArgs.Empty);
        }

        public event EventHandler PingExecuted;

        public void OnPingExecuted()
        {
            var ev = PingExecuted;
            if (ev != null)
                ev(this, EventArgs.Empty);
        }

        public event EventHandler<OperationEventArgs> OperationEvent;

        private void OnOperationEvent(OperationEventArgs e)
        {
            EventHandler<OperationEventArgs> ev = OperationEvent;
            if (ev != null) ev(this, e);
        }

        public event ActiveSourceApplicationChangedHandler ActiveSourceApplicationChanged;

        /// <summary>
        /// Raised at the end of NotifyActiveSourceApplicationChanged with the new application's
        /// unique name, after the parameter proxies have been resubscribed.
        /// </summary>
        public void OnActiveSourceApplicationChanged(string remoteApplicationName)
        {
            ActiveSourceApplicationChangedHandler handler = ActiveSourceApplicationChanged;
            if (handler != null) handler(remoteApplicationName);
        }

        /// <summary>
        /// Gets the position objects adapter.
        /// </summary>
        /// <returns>The adapter.</returns>
        public IPositionObjectsAdapter PositionObjectsAdapter()
        {
            // Created only on the first call; later calls return the same adapter, whose
            // subscriber has already been added to the list.
            if (_positionObjectsAdapter == null)
            {
                var positionObjectsSubscriber = new PositionObjectsSubscriber(Integrator, Dispatcher);
                _positionObjectsAdapter = GetPositionObjectsAdapter(positionObjectsSubscriber);
            }
            return _positionObjectsAdapter;
        }

        /// <summary>
        /// Starts the subscription before recording the subscriber, so a later source change
        /// re-subscribes it under the new prefix.
        /// </summary>
        internal IPositionObjectsAdapter GetPositionObjectsAdapter(IPositionObjectsSubscriber positionObjectsSubscriber)
        {
            positionObjectsSubscriber.SetupSubscription();
            _positionObjectsAdapterList.Add(positionObjectsSubscriber);
            return positionObjectsSubscriber.PositionObjectsAdapter;
        }

        /// <summary>
        /// Gets the On off adapter.
        /// </summary>
        /// <returns>The adapter.</returns>
        public IOnOffAdapter OnOffAdapter(string name)
        {
            // Cached per name: OnOffAdapter("A") twice creates one subscriber, and
            // OnOffAdapter("B") then creates a second.
            if (!_onOffAdapters.ContainsKey(name))
            {
                var onOffSubscriber = new OnOffSubscriber(Integrator, Dispatcher, name);
                _onOffAdapters.Add(name, GetOnOffAdapter(onOffSubscriber));
            }
            return _onOffAdapters[name];
        }

        internal IOnOffAdapter GetOnOffAdapter(IOnOffSubscriber onOffSubscriber)
        {
            onOffSubscriber.SetupSubscription();
            _onOffAdapterList.Add(onOffSubscriber);
            return onOffSubscriber.OnOffAdapter;
        }

        /// <summary>
        /// Same lazy pattern as PositionObjectsAdapter: a single alarm subscriber is created on
        /// first use and reused afterwards.
        /// </summary>
        public ISaAlarmAdapter SaAlarmAdapter()
        {
            if (_saAlarmAdapter == null)
            {
                var saAlarmSubscriber = new SaAlarmSubscriber(Integrator, Dispatcher);
                _saAlarmAdapter = GetSaAlarmAdapter(saAlarmSubscriber);
            }

            return _saAlarmAdapter;
        }

        internal ISaAlarmAdapter GetSaAlarmAdapter(ISaAlarmSubscriber saAlarmSubscriber)
        {
            saAlarmSubscriber.SetupSubscription();
            _saAlarmAdapterList.Add(saAlarmSubscriber);
            return saAlarmSubscriber.SaAlarmAdapter;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is in inactive mode.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is in inactive mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsInInactiveMode
        {
            // Each mode property reads the operation-mode parameter afresh on every call; nothing
            // is cached here.
            get { return GetOperationMode() == OperationMode.Inactive; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is in normal mode.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is in normal mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsInNormalMode
        {
            get { return GetOperationMode() == OperationMode.Normal; }
        }

        public bool IsInReplayMode
        {
            get { return GetOperationMode() == OperationMode.Replay; }
        }

        /// <summary>
        /// Any value other than the three known strings, including null, leaves the default, so an
        /// unknown mode reads as Inactive.
        /// </summary>
        private OperationMode GetOperationMode()
        {
            string operationMode = _operationParameter.GetValue();
            OperationMode oper = OperationMode.Inactive;
            switch (operationMode)
            {
                case "Inactive":
                    oper = OperationMode.Inactive;
                    break;
                case "Normal":
                    oper = OperationMode.Normal;
                    break;
                case "Replay":
                    oper = OperationMode.Replay;
                    break;
            }
            return oper;
        }

        /// <summary>
        /// Called from OnAcquireServices before the proxy set is built.
        /// </summary>
        private void SetupParameters()
        {
            Add(_maximumSignalValue.Initialize("MaximumSignalValue", "gain control", 40.0));
        }

        private void OperationParameterValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            // Any value other than "Inactive", including "Normal", "Replay" or an unknown string,
            // raises ProcessStarted, while the switch below raises OperationEvent only for the
            // three known strings.
            if ((String)args.parameterValue == "Inactive") 
            {
                InvokeProcessStopped();
            }
            else
            {
                InvokeProcessStarted();
            }
            switch (args.parameterValue.ToString())
            {
                case "Inactive":
                    OnOperationEvent(new OperationEventArgs(OperationMode.Inactive));
                    break;
                case "Normal":
                    OnOperationEvent(new OperationEventArgs(OperationMode.Normal));
                    break;
                case "Replay":
                    OnOperationEvent(new OperationEventArgs(OperationMode.Replay));
                    break;
            }
        }

        /// <summary>
        /// The order matters: parameters are set up first, ParameterServer (which needs Integrator)
        /// builds the proxy set, handlers are attached after Initialize, and ServicesAcquired fires
        /// last so listeners see ready proxies.
        /// </summary>
        protected override bool OnAcquireServices()
        {
            SetupParameters();
            _ownShip.SetupParameters();
            _pingInfoController.SetupParameters();
            _parameterProxySet = new ParameterProxySet(ParameterServer);
            _pingExecutedParameter = new ParameterProxy();
            // Proxies are only added here; they are not subscribed to a server until OnStart or a
            // source change supplies a prefix.
            _parameterProxySet.Add(_operationParameter.Initialize("SystemManager/OperationMode"));
            _parameterProxySet.Add(_pingExecutedParameter.Initialize("PingManager/PingExecuted"));
            _operationParameter.ValueChangeEvent += OperationParameterValueChangeEvent;
            _pingExecutedParameter.ValueChangeEvent += PingExecutedParameter_ValueChangeEvent;
            InvokeServicesAcquired();
            return true;
        }

        protected override bool OnLoadConfiguration()
        {
            InvokeConfigurationLoaded();
            return true;
        }

        void PaletteSubscriber_PaletteEvent(object sender, PaletteEventArgs e)
        {
            OnPaletteEvent(e);
        }

        /// <summary>
        /// Every change of PingExecuted, whatever its value, fires PingExecuting and then
        /// PingExecuted back to back.
        /// </summary>
        private void PingExecutedParameter_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            OnPingExecuting();
            OnPingExecuted();
        }
        
        protected override bool OnStart()
        {
            // ProcessStarted is raised before the observer registration and parameter subscription
            // below take place.
            InvokeProcessStarted();
            if (Integrator != null)
            {
                // Registering as an observer is what routes source-change notifications to
                // NotifyActiveSourceApplicationChanged.
                ServiceFactory.DataSourceManager(Integrator).AddDataSourceObserver(this);
            }
            if (_parameterProxySet != null)
            {
                _parameterProxySet.Subscribe(ServerApplicationPrefix);
            }
            _paletteSubscriber = new PaletteSubscriber(PaletteManager);
            // The handler is attached before EmitPaletteEvent, so a PaletteEvent raised during
            // that call already reaches OnPaletteEvent.
            _paletteSubscriber.PaletteEvent += PaletteSubscriber_PaletteEvent;
            _paletteSubscriber.EmitPaletteEvent();
            return true;
        }

        protected Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Reverses OnStart: detaches palette handling, deregisters the observer, unsubscribes
        /// parameters, then raises ProcessStopped.
        /// </summary>
        protected override bool OnStop()
        {
            if (_paletteSubscriber != null)
            {
                _paletteSubscriber.PaletteEvent -= PaletteSubscriber_PaletteEvent;
            }
            if (Integrator != null)
            {
                ServiceFactory.DataSourceManager(Integrator).RemoveDataSourceObserver(this);
            }
            if (_parameterProxySet != null)
            {
                _parameterProxySet.Unsubscribe();
            }

            InvokeProcessStopped();
            return true;
        }

        protected override bool OnReleaseServices()
        {
            return true;
        }

        private List<ParameterProviderComponent> _children = new List<ParameterProviderComponent>();

        protected override IEnumerable GetChildren()
        {
            return _children;
        }

        #endregion Implementation

        public event EventHandler ProcessStarted;

        private void InvokeProcessStarted()
        {
            EventHandler handler = ProcessStarted;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler ProcessStopped;

        private void InvokeProcessStopped()
        {
            EventHandler handler = ProcessStopped;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler ServicesAcquired;

        private void InvokeServicesAcquired()
        {
            EventHandler handler = ServicesAcquired;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler ConfigurationLoaded;

        private void InvokeConfigurationLoaded()
        {
            EventHandler handler = ConfigurationLoaded;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #region IDataSourceObserver2 Members

        public void NotifyActiveSourceChanged(string bstrServerApplication)
        {
        }

        public void NotifyActiveSourceAccessLevelChanged(object serverApplication)
        {
        }

        /// <summary>
        /// The steps run in order: drop the old subscription, clear the remote publisher, look up
        /// the new one, re-point the subscribers, resubscribe the proxies, then notify listeners.
        /// </summary>
        public void NotifyActiveSourceApplicationChanged(object serverApplication)
        {
            _parameterProxySet.Unsubscribe();

            ServiceFactory.RemoteSonarProcessingMgr = null;

            var remoteApp = serverApplication as IRemoteApplication;
            // If the argument is not an IRemoteApplication, the method returns with the proxy set
            // unsubscribed and RemoteSonarProcessingMgr left null.
            if (remoteApp == null)
                return;
            object serviceObject = null;
            // The service is queried by the interface's GUID; if nothing usable comes back, the
            // as-cast leaves RemoteSonarProcessingMgr null.
            Guid iid = typeof(IProcessedDataPublisher).GUID;
            ((IObjectServiceProvider)remoteApp).QueryService(ref iid, out serviceObject);
            ServiceFactory.RemoteSonarProcessingMgr = serviceObject as IProcessedDataPublisher;

            NotifySubscribersActiveSourceApplicationChanged(remoteApp);

            _parameterProxySet.Subscribe(remoteApp.UniqueName);
            OnActiveSourceApplicationChanged(remoteApp.UniqueName);
        }

        /// <summary>
        /// Each recorded subscriber is given the new application's unique name as its prefix and is
        /// then subscribed again.
        /// </summary>
        internal void NotifySubscribersActiveSourceApplicationChanged(IRemoteApplication remoteApplication)
        {
            foreach (var item in _positionObjectsAdapterList)
            {
                item.ServerApplicationPrefix = remoteApplication.UniqueName;
                item.SetupSubscription();
            }
            foreach (var item in _saAlarmAdapterList)
            {
                item.ServerApplicationPrefix = remoteApplication.UniqueName;
                item.SetupSubscription();
            }
            foreach (var item in _onOffAdapterList)
            {
                item.ServerApplicationPrefix = remoteApplication.UniqueName;
                item.SetupSubscription();
            }
        }

        #endregion

        /// <summary>
        /// Logger named "Timing", written to by OnPingExecuting.
        /// </summary>
        private static Logger _loggerForTiming = LogManager.GetLogger("Timing");
    }

    /// <summary>
    /// Implements basic service locator methods
    /// </summary>
    public class ServiceLocator : IServiceLocator2
    {
        /// <summary>
        /// Keys are the Type objects produced by typeof(T) in Register and Resolve.
        /// </summary>
        private readonly IDictionary<object, object> _services;

        /// <summary>
        /// Constructor
        /// </summary>
        public ServiceLocator()
        {
            _services = new Dictionary<object, object>();
        }

        /// <summary>
        /// Register a service
        /// </summary>
        /// <typeparam name="T">Service tye</typeparam>
        /// <param name="service">Service to register</param>
        public void Register<T>(T service)
        {
            // Keyed by the static type argument, so Register<IFoo>(impl) can be found only through
            // Resolve<IFoo>(). Registering the same type twice throws ArgumentException from
            // Dictionary.Add.
            _services.Add(typeof(T), service);
        }

        /// <summary>
        /// Resolve a service
        /// </summary>
        /// <typeparam name="T">Service type</typeparam>
        /// <returns>The service</returns>
        public T Resolve<T>()
        {
            try
            {
                // An unregistered type is caught as KeyNotFoundException and yields default(T),
                // which is null for reference types and zero for numeric types.
                return (T)_services[typeof(T)];
            }
            catch (KeyNotFoundException)
            {
                return default(T);
            }
        }
    }
}
