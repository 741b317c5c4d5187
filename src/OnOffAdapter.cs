/*
 * Wraps an IOnOffSubscriber: the start, restart, stop, shutdown and poll commands are passed
 * straight on to it. Notifications travel the other way through the public Fire methods, each of
 * which raises its matching event. Every Fire method checks for an attached handler first, so
 * firing with no listeners does nothing.
 */
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using System.Collections.Generic;

namespace Lornevia.ViewManagement.ProcessProxy
{
    public class OnOffAdapter : IOnOffAdapter, IOnOffOperation
    {
        public IOnOffSubscriber OnOffSubscriber { get; private set; }

        /// <summary>
        /// The subscriber is stored as given, and every command method calls it directly.
        /// </summary>
        public OnOffAdapter( IOnOffSubscriber onOffSubscriber)
        {            
            OnOffSubscriber = onOffSubscriber;
        }

        #region IOnOffOperation Member

        public void Start()
        {
            OnOffSubscriber.Start();
        }

        public void Restart()
        {
            OnOffSubscriber.Restart();
        }

        public void Stop()
        {
            OnOffSubscriber.Stop();
        }

        public void Shutdown()
        {
            OnOffSubscriber.Shutdown();
        }

        #endregion

        #region IOnOffAdapter Members

        public event OnOffStateDataEventHandler OnOnOffStateObjectData;
        public event OnBeamformerInfoDataEventHandler OnBeamformerInfoData;
        public event OnIdChangedEventHandler OnIdChanged;
        public event OnDebugMessageEventHandler OnDebugMessage;
        public event OnErrorMessageEventHandler OnErrorMessage;
        public event OnStateLampsDefinition OnLampGroupDefinition;

        /// <summary>
        /// The TruState is handed to OnOnOffStateObjectData listeners unchanged.
        /// </summary>
        public void FireOnOnOffData(TruState onOffStateDataEventArgs)
        {            
            if (OnOnOffStateObjectData != null)
               OnOnOffStateObjectData(onOffStateDataEventArgs);
        }

        public void FireOnBeamformerInfoData(IBeamformerInfo beamformerInfo)
        {            
            if (OnBeamformerInfoData != null)
                OnBeamformerInfoData(beamformerInfo);
        }

        public void FireOnIdChanged(ITruId truId)
        {            
            if (OnIdChanged != null)
            OnIdChanged(truId);
        }

        public void FireOnDebugMessage(string message)
        {            
            if (OnDebugMessage != null)
                OnDebugMessage(message);
        }

        public void FireOnErrorMessage(string message)
        {            
            if (OnErrorMessage != null)
                OnErrorMessage(message);
        }

        /// <summary>
        /// The list itself is passed on, not a copy, so listeners and the caller share it.
        /// </summary>
        public void FireOnStateLampsDefinition(List<ILampGroupDefinition> stateLampsDefinitions)
        {
            if (OnLampGroupDefinition != null)
                OnLampGroupDefinition(stateLampsDefinitions);
        }

        /// <summary>
        /// Only passes the poll request on; any resulting state is expected to come back through
        /// the Fire methods and their events.
        /// </summary>
        public void PollState()
        {
            OnOffSubscriber.PollState();
        }

        #endregion
    }
}
