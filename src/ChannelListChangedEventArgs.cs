/*
 * Carries the new fan display info collection for a channel-list change and exposes it through the
 * interface type, so handlers see it only as IFanDisplayInfoCollection.
 */
namespace Lornevia.ViewManagement.ProcessProxy
{
    using System;
    using Lornevia.CommonAndInterfaces.ManagedInterfaces;
    using Lornevia.CommonAndInterfaces.Utility;

    public class ChannelListChangedEventArgs : EventArgs, IChannelListChangedEventArgs
    {
        private FanDisplayInfoCollection _newChannelList;

        public ChannelListChangedEventArgs(FanDisplayInfoCollection fanDisplayInfoCollection)
        {
            _newChannelList = fanDisplayInfoCollection;
        }

        public IFanDisplayInfoCollection FanDisplayInfoCollection
        {
            get { return _newChannelList; }
        }
    }
}
