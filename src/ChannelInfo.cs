/*
 * Immutable record of one subscribed channel: its name, its beam index within the fan and the
 * cookie that identifies its data callbacks; the debugger shows all three.
 */
namespace Lornevia.ViewManagement.ProcessProxy
{
    [System.Diagnostics.DebuggerDisplay("ChannelName = {ChannelName}, BeamNumber = {BeamNumber}, Cookie = {Cookie}")]
    public class ChannelInfo
    {
        public ChannelInfo(string channelName, int beamNumber, int cookie)
        {
            ChannelName = channelName;
            BeamNumber = beamNumber;
            Cookie = cookie;

        }

        #region Properties
            public string ChannelName {get; private set;}
            public int BeamNumber {get; private set;}
            public int Cookie { get; private set; }

        #endregion
    }
}
