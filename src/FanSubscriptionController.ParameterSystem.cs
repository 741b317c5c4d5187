/*
 * Sets up the controller's parameter proxies on the process proxy manager's parameter server. A
 * local set holds the view range and maximum signal value parameters, and a server set holds the
 * ping channels and Dataset4Display parameters. Each proxy is named by its path as it is added and
 * gets its own change handler. SetupSubscription is then called with "Local".
 */
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;

namespace Lornevia.ViewManagement.ProcessProxy
{
    public partial class FanSubscriptionController
    {
        #region Parameter system

        /// <summary>
        /// Builds the display parameters (on Local) and the server parameters (on the source application).
        /// </summary>
        private void SetupParameterSystem()
        {
            var parameterServer = ProcessProxyManager.Instance.ParameterServer;

            _localParameterProxySet = new ParameterProxySet(parameterServer);
            _localParameterProxySet.Add(_viewRangeParameter.Initialize("Display/ViewRange"));
            _localParameterProxySet.Add(_maximumSignalValueParameter.Initialize("View Proxy Manager/MaximumSignalValue"));

            _serverParameterProxySet = new ParameterProxySet(parameterServer);
            _serverParameterProxySet.Add(_pingChannelsParameter.Initialize("PingManager/PingChannels"));
            _serverParameterProxySet.Add(_dataset4DisplayParameter.Initialize("PingManager/Dataset4Display"));

            // All four handlers are attached before SetupSubscription is called, so a change event
            // raised during that call already has a handler.
            _viewRangeParameter.ValueChangeEvent += _viewRangeParameter_ValueChangeEvent;
            _maximumSignalValueParameter.ValueChangeEvent += _maximumSignalValue_ValueChangeEvent;
            _pingChannelsParameter.ValueChangeEvent += _pingChannelsParameter_ValueChangeEvent;
            _dataset4DisplayParameter.ValueChangeEvent += _dataset4DisplayParameter_ValueChangeEvent;

            SetupSubscription("Local");
        }

        #endregion
    }
}
