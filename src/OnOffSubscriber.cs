/*
 * Links one named TRU on/off manager on the parameter server to an IOnOffAdapter. The constructor
 * binds seven parameter proxies to paths under "OnOffManager/<name>/" and attaches change
 * handlers. Nothing is received until SetupSubscription subscribes the set under
 * ServerApplicationPrefix. Incoming values are parsed and forwarded to the adapter. Error, debug
 * and id messages are marshalled onto the Dispatcher, while state, beamformer info and lamp groups
 * are fired on the thread that raised the change. Start, Stop, Restart and Shutdown go the other
 * way, writing a command string to the OnOffCommand parameter.
 */
using System;
using System.Collections.Generic;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
using Lornevia.CommonAndInterfaces.Utility.Logging;

namespace Lornevia.ViewManagement.ProcessProxy
{
    public class OnOffSubscriber : IOnOffSubscriber
    {
        #region Private members
        /// <summary>
        /// Used only in the constructor, to obtain the parameter server that backs _parameterSet.
        /// </summary>
        private readonly IServiceProvider _integrator;
        private readonly IParameterProxySet _parameterSet;
        /// <summary>
        /// While this is null, error, debug and id messages are silently dropped; the other
        /// handlers do not use it.
        /// </summary>
        public System.Windows.Threading.Dispatcher Dispatcher { get; set; }
        
        #region Parameters
        /// <summary>
        /// Each proxy gets its path in the constructor and joins _parameterSet, so all seven are
        /// subscribed, unsubscribed and polled together.
        /// </summary>
        private readonly IIntParameterProxy _truStateParameterProxy = new IntParameterProxy();
        private readonly IStringParameterProxy _onOffCommandParameterProxy = new StringParameterProxy();
        private readonly IStringParameterProxy _beamFormerInfoParameterProxy = new StringParameterProxy();
        private readonly IStringParameterProxy _stateIdMessageParameterProxy = new StringParameterProxy();
        private readonly IStringParameterProxy _debugMessageParameterProxy = new StringParameterProxy();
        private readonly IStringParameterProxy _errorMessageParameterProxy = new StringParameterProxy();
        private readonly IStringParameterProxy _lampGroupDefinitionProxy = new StringParameterProxy();
        #endregion
        #endregion
        #region Construction
        public OnOffSubscriber(IServiceProvider integrator, System.Windows.Threading.Dispatcher dispatcher, string name)
        {
            _integrator = integrator;
            Dispatcher = dispatcher;
            // Created before any handler is attached, because every handler forwards through
            // OnOffAdapter.
            OnOffAdapter = new OnOffAdapter(this);
            
            // Name is fixed here; the constructor's name argument is used only to build the
            // parameter paths below.
            Name = "OnOffSubscriber";
            Description = "TRU On/Off Subscriber";
            ServerApplicationPrefix = "local";

            _parameterSet = new ParameterProxySet(ServiceFactory.ParameterServer(_integrator));
            _parameterSet.Add(_truStateParameterProxy.Initialize("OnOffManager/" + name + "/TruState"));
            _parameterSet.Add(_onOffCommandParameterProxy.Initialize("OnOffManager/" + name + "/OnOffCommand"));
            _parameterSet.Add(_beamFormerInfoParameterProxy.Initialize("OnOffManager/" + name + "/BeamformerInfo"));
            _parameterSet.Add(_stateIdMessageParameterProxy.Initialize("OnOffManager/" + name + "/TruStateIdMessage"));
            _parameterSet.Add(_debugMessageParameterProxy.Initialize("OnOffManager/" + name + "/TruDebugMessage"));
            _parameterSet.Add(_errorMessageParameterProxy.Initialize("OnOffManager/" + name + "/TruErrorMessage"));
            _parameterSet.Add(_lampGroupDefinitionProxy.Initialize("OnOffManager/" + name + "/TruLampGroupDefinition"));

            // The command proxy gets no handler, because it is only written, through OnOffCommand.
            _truStateParameterProxy.ValueChangeEvent += TruStateParameterProxyValueChangeEvent;
            _beamFormerInfoParameterProxy.ValueChangeEvent += BeamFormerInfoParameterProxyValueChangeEvent;
            _stateIdMessageParameterProxy.ValueChangeEvent += StateIdMessageParameterProxyValueChangeEvent;
            _debugMessageParameterProxy.ValueChangeEvent += DebugMessageParameterProxyValueChangeEvent;
            _errorMessageParameterProxy.ValueChangeEvent += ErrorMessageParameterProxyValueChangeEvent;
            _lampGroupDefinitionProxy.ValueChangeEvent += LampGroupDefinitionProxyValueChangeEvent;
        }

        /// <summary>
        /// Parses "Group:count" entries separated by semicolons, e.g. "PcOn:3;PowerOn:2" yields two
        /// definitions, PcOn with 3 lamps and PowerOn with 2. Entries without exactly one colon, or
        /// with an unrecognised group name, are skipped. A non-numeric count makes Convert.ToInt32
        /// throw. The adapter is notified only if at least one entry was recognised.
        /// </summary>
        internal void LampGroupDefinitionProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null)
                return;

            // The capacity of 5 matches the five group names the switch accepts.
            var list = new List<ILampGroupDefinition>(5);
            var groupDefinitions = args.parameterValue.ToString().Split(new []{';'});
            foreach (var groupDefinition in groupDefinitions)
            {
                var nameAndCount = groupDefinition.Split(new[] { ':' });
                if (nameAndCount.Length == 2)
                {
                    var numberOfLamps = Convert.ToInt32(nameAndCount[1]);
                    switch (nameAndCount[0])
                    {
                        case "WakeUpOnLan": 
                            list.Add(new LampGroupDefinition(LampGroup.WakeUpOnLan, numberOfLamps)); 
                            break;
                        case "PcOn": 
                            list.Add(new LampGroupDefinition(LampGroup.PcOn, numberOfLamps)); 
                            break;
                        case "BeamformerServiceOn": 
                            list.Add(new LampGroupDefinition(LampGroup.BeamformerServiceOn, numberOfLamps)); 
                            break;
                        case "PowerOn": 
                            list.Add(new LampGroupDefinition(LampGroup.PowerOn, numberOfLamps)); 
                            break;
                        case "BeamformerOn":
                            list.Add(new LampGroupDefinition(LampGroup.BeamformerOn, numberOfLamps));
                            break;
                    }
                }
            }
            if (list.Count > 0)
            {
                OnOffAdapter.FireOnStateLampsDefinition(list);
            }
        }

        private void ErrorMessageParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null)
                return;

            // BeginInvoke queues the callback and returns at once. The args captured by the
            // delegate are read later, on the dispatcher thread.
            if (Dispatcher != null)
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new System.Windows.Threading.DispatcherOperationCallback(delegate
                    {
                        OnOffAdapter.FireOnErrorMessage(args.parameterValue.ToString());
                        return null;
                    }), null);
            }
        }

        internal void DebugMessageParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null)
                return;

            if (Dispatcher != null)
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new System.Windows.Threading.DispatcherOperationCallback(delegate
                    {
                        OnOffAdapter.FireOnDebugMessage(args.parameterValue.ToString());
                        return null;
                    }), null);
            }
        }

        /// <summary>
        /// Expects "major,minor" or "major,minor:sub". For example "12,3:4" gives TruId(12, 3, 4)
        /// and "12,3" gives TruId(12, 3, null). Any count of commas other than one drops the
        /// message. With more than one colon after the comma, SubId becomes null.
        /// </summary>
        internal void StateIdMessageParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null)
                return;

            var idArray = args.parameterValue.ToString().Split(new[] {','});
            if (idArray.Length == 2)
            {
                var subIdArray = idArray[1].Split(new[] { ':' });
                if (subIdArray.Length > 0)
                {
                    if (Dispatcher != null)
                    {
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                new System.Windows.Threading.DispatcherOperationCallback(delegate
                                                {
                                                    // The numbers are converted inside the callback, so
                                                    // malformed digits throw on the dispatcher thread,
                                                    // not on the thread raising the change.
                                                    OnOffAdapter.FireOnIdChanged(new TruId(Convert.ToInt32(idArray[0]), Convert.ToInt32(subIdArray[0]), subIdArray.Length == 2 ? Convert.ToInt32(subIdArray[1]) : (int?)null));
                                                    return null;
                                                }), null);
                    }
                }
            }
        }

        /// <summary>
        /// Not marshalled to the Dispatcher; adapter subscribers run on the thread that raised the
        /// change.
        /// </summary>
        private void BeamFormerInfoParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null)
                return;

            OnOffAdapter.FireOnBeamformerInfoData(new BeamformerInfo(args.parameterValue.ToString()));
        }

        private void TruStateParameterProxyValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.parameterValue == null)
                return;

            // The boxed value is cast straight to TruState, so a value of an incompatible type
            // throws InvalidCastException here.
            OnOffAdapter.FireOnOnOffData((TruState)args.parameterValue);
        }
        #endregion

        #region IProxySubscriber Members

        public string ServerApplicationPrefix { get; set; }

        /// <summary>
        /// Unsubscribing first lets this be called again, e.g. after ServerApplicationPrefix
        /// changes from its default "local", without keeping the old subscription.
        /// </summary>
        public void SetupSubscription()
        {
            _parameterSet.Unsubscribe();
            _parameterSet.Subscribe(ServerApplicationPrefix);
        }

        public void CloseAllSubscriptions()
        {
        }
        #endregion
        #region IComponentInfo Members

        public string Name
        {
            get;
            set;
        }

        public int Id
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public System.Collections.IEnumerable Children
        {
            get { return null; }
        }

        public object GetChildByName(string child)
        {
            return null;
        }
        #endregion
        #region IOnOffOperation Members

        public IOnOffAdapter OnOffAdapter { get; internal set; }
        public void Start()
        {
            OnOffCommand("Start");
        }

        public void Restart()
        {
            OnOffCommand("Restart");
        }

        /// <summary>
        /// Writes the command text and then calls AcceptChanges on the proxy. Start, Restart, Stop
        /// and Shutdown differ only in the string they pass.
        /// </summary>
        private void OnOffCommand(string command)
        {
            if (_onOffCommandParameterProxy != null)
            {
                _onOffCommandParameterProxy.SetValue(command);
                _onOffCommandParameterProxy.AcceptChanges();
            }
        }
        public void Stop()
        {
            OnOffCommand("Stop");
        }

        public void Shutdown()
        {
            OnOffCommand("Shutdown");
        }

        /// <summary>
        /// Requests current values for all seven parameters from the server application named by
        /// ServerApplicationPrefix.
        /// </summary>
        public void PollState()
        {
            _parameterSet.PollValues(ServerApplicationPrefix);
        }
        #endregion
    }
}
