/*
 * Gathers the vessel and display figures that belong to each ping and hands them to
 * ProcessProxyManager as PingInfoEventArgs. SetupParameters subscribes two parameter sets. Display
 * values come from "Local", and vessel and ping values come from the active source application,
 * which starts as "local" and follows ActiveSourceApplicationChanged. Each ping number change
 * builds one event from the latest value held by every proxy. Dispose removes the source handler
 * from ProcessProxyManager.Instance and unsubscribes both sets.
 */
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility.Logging;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
using Lornevia.CommonAndInterfaces.GeoTransform;

namespace Lornevia.ViewManagement.ProcessProxy
{
    public class PingInfoController : System.IDisposable
    {
        private ParameterProxySet _localParameterProxySet;
        private ParameterProxySet _serverParameterProxySet;
        /// <summary>
        /// Remembered so that SetupParameters, if called after a source change, subscribes to the
        /// current source.
        /// </summary>
        private string ApplicationSourceName { get; set; }

        private readonly IntParameterProxy _pingNumberParameter = new IntParameterProxy();
        private readonly DoubleParameterProxy _viewRangeParameter = new DoubleParameterProxy();
        private readonly DoubleParameterProxy _requestedViewRangeParameter = new DoubleParameterProxy();
        private readonly DoubleParameterProxy _maximumSignalValueParameter = new DoubleParameterProxy();
        private readonly ParameterProxy _pingChannelsParameter = new ParameterProxy();
        private readonly ParameterProxy _dataset4DisplayParameter = new ParameterProxy();
        private readonly DoubleArrayParameterProxy _vesselPositionParameter = new DoubleArrayParameterProxy();
        private readonly DoubleParameterProxy _vesselDepthParameter = new DoubleParameterProxy();
        private readonly DoubleParameterProxy _vesselHeaveParameter = new DoubleParameterProxy();
        private readonly DoubleParameterProxy _vesselMruHeadingParameter = new DoubleParameterProxy();
        private readonly DoubleParameterProxy _vesselRollParameter = new DoubleParameterProxy();
        private readonly DoubleParameterProxy _vesselPitchParameter = new DoubleParameterProxy();
        private readonly DoubleParameterProxy _transducerOffsetX = new DoubleParameterProxy();
        private readonly DoubleParameterProxy _transducerOffsetY = new DoubleParameterProxy();
        private readonly DoubleParameterProxy _transducerOffsetZ = new DoubleParameterProxy();

        /// <summary>
        /// Only registers for source changes; no parameter is subscribed until SetupParameters
        /// runs.
        /// </summary>
        public PingInfoController(IProcessProxyManager processProxyManager)
        {
            ApplicationSourceName = "local";
            processProxyManager.ActiveSourceApplicationChanged +=
                pingInfoController_ActiveSourceApplicationChanged;
        }

        /// <summary>
        /// Releases the active source and parameter subscriptions; the owner calls it when done with the controller.
        /// </summary>
        public void Dispose()
        {
            ProcessProxyManager.Instance.ActiveSourceApplicationChanged -=
                pingInfoController_ActiveSourceApplicationChanged;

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

        /// <summary>
        /// Builds the display parameters (on Local) and the ping's figures (on the source application).
        /// </summary>
        internal void SetupParameters()
        {
            var parameterServer = ProcessProxyManager.Instance.ParameterServer;

            _localParameterProxySet = new ParameterProxySet(parameterServer);
            _localParameterProxySet.Add(_requestedViewRangeParameter.Initialize("Display/RequestedViewRange"));
            _localParameterProxySet.Add(_maximumSignalValueParameter.Initialize("View Proxy Manager/MaximumSignalValue"));
            _localParameterProxySet.Subscribe("Local");

            // The ping number comes last, so that its handler reads the figures of the same subscription.
            _serverParameterProxySet = new ParameterProxySet(parameterServer);
            _serverParameterProxySet.Add(_vesselPositionParameter.Initialize("Vessel/PingPosition"));
            _serverParameterProxySet.Add(_vesselDepthParameter.Initialize("Vessel/Depth"));
            _serverParameterProxySet.Add(_vesselMruHeadingParameter.Initialize("Vessel/MruHeading"));
            _serverParameterProxySet.Add(_vesselRollParameter.Initialize("Vessel/Roll"));
            _serverParameterProxySet.Add(_vesselPitchParameter.Initialize("Vessel/Pitch"));
            _serverParameterProxySet.Add(_transducerOffsetX.Initialize("Vessel/TransducerOffsetX"));
            _serverParameterProxySet.Add(_transducerOffsetY.Initialize("Vessel/TransducerOffsetY"));
            _serverParameterProxySet.Add(_transducerOffsetZ.Initialize("Vessel/TransducerOffsetZ"));
            _serverParameterProxySet.Add(_pingNumberParameter.Initialize("PingManager/PingNumber"));

            _pingNumberParameter.ValueChangeEvent += _pingNumberParameter_ValueChangeEvent;
            _serverParameterProxySet.Subscribe(ApplicationSourceName);
        }

        private void _pingNumberParameter_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            try
            {
                // The unboxing cast throws if the value is null or not an int. The catch below
                // logs the message and rethrows.
                int value = (int)args.parameterValue;
                var eventArgs = new PingInfoEventArgs(value);
                // Range comes from the requested view range on the Local set, not from the source
                // application.
                eventArgs.Range = _requestedViewRangeParameter.GetValue();
                var vesselPosition = _vesselPositionParameter.GetValue();
                // Latitude and longitude are set only when the position has at least two elements;
                // otherwise they keep their default 0.
                if (vesselPosition != null && vesselPosition.Length >= 2)
                {
                    eventArgs.VesselLatitude = Helpers.ToRadians(vesselPosition[0]);
                    eventArgs.VesselLongitude = Helpers.ToRadians(vesselPosition[1]);
                }
                eventArgs.VesselDepth = _vesselDepthParameter.GetValue();
                // Heading, roll and pitch pass through Helpers.ToRadians. Depth, the transducer
                // offsets and the maximum signal value are passed unchanged.
                eventArgs.VesselHeading = Helpers.ToRadians(_vesselMruHeadingParameter.GetValue());
                eventArgs.VesselRoll = Helpers.ToRadians(_vesselRollParameter.GetValue());
                eventArgs.VesselPitch = Helpers.ToRadians(_vesselPitchParameter.GetValue());
                eventArgs.TransducerOffset = new Vector3(
                    _transducerOffsetX.GetValue(),
                    _transducerOffsetY.GetValue(),
                    _transducerOffsetZ.GetValue());
                eventArgs.MaximumSignalValue = _maximumSignalValueParameter.GetValue();

                ProcessProxyManager.Instance.OnPingInfoEvent(eventArgs);
            }
            catch (System.Exception ex)
            {
                MsgLog.LogDebugMessage(ex.Message);
                // A bare throw keeps the original stack trace after the message is logged.
                throw;
            }
        }

        /// <summary>
        /// The name is stored even before SetupParameters, which then uses it. Only the server set
        /// is resubscribed, while the display set stays on Local.
        /// </summary>
        private void pingInfoController_ActiveSourceApplicationChanged(string applicationSourceName)
        {
            ApplicationSourceName = applicationSourceName;
            if (_serverParameterProxySet != null)
            {
                _serverParameterProxySet.Unsubscribe();
                _serverParameterProxySet.Subscribe(applicationSourceName);
            }
        }
    }
}
