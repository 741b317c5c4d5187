/*
 * Subscribes a named fan to time-varied-gain data for a list of channels and turns each incoming
 * buffer into a ChannelParcelEventArgs event. Subscribe opens one publisher subscription per
 * channel, maps each returned cookie to a ChannelInfo with a sequential beam number, and
 * NotifyDataChanged uses that map to label incoming samples. The publisher is looked up through
 * the integrator service provider on every call rather than stored. The cookie map is shared
 * between the subscribe paths and the data callback, so writes to it and the whole callback run
 * under one lock. UpdateSubscription only changes range on already open subscriptions; Subscribe
 * is needed first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NLog;
using Lornevia.CommonAndInterfaces.Interop.ProcessingManagement;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility.Logging;
using Lornevia.ViewManagement.ProcessProxy.Utils;

namespace Lornevia.ViewManagement.ProcessProxy
{
    public class FanSubscriber : IProcessedDataSubscriber
    {

        private static Logger _loggerForTiming = LogManager.GetLogger("Timing");
        /// <summary>
        /// Maps each subscription cookie to its channel; its count is the number of beams currently
        /// delivering data.
        /// </summary>
        private Dictionary<int, ChannelInfo> _channelDictionary = new Dictionary<int, ChannelInfo>();
        private List<string> _channelList = new List<string>();

        private object syncLocker = new object();

        public FanSubscriber(string name)
        {
            Name = name;
            Range = 1.0d;
            // Range starts at 1.0, so a first Subscribe with range 1.0 and a list equal to the
            // current one returns early.
            Integrator = ProcessProxyManager.Instance.Integrator;
        }


        public List<string> ChannelNames { get { return _channelList; } }

        private IServiceProvider Integrator { get; set; }

        #region regular properties

        public string Name { get; private set; }
        public double Range { get; private set; }


        #endregion

        #region event

        public event ChannelParcelHandler ChannelParcel;

        protected void OnChannelParcel(ChannelParcelEventArgs eventArgs)
        {
            ChannelParcelHandler tmp = ChannelParcel;
            if (tmp != null)
            {
                tmp(this, eventArgs);
            }
        }
        #endregion

        /// <summary>
        /// Subscribe to the fan channels specified in the list
        /// </summary>
        public int Subscribe(List<string> channelList, double range)
        {
            int validBeamCount = 0;

            // A null or empty list means unsubscribe everything; the returned count is then zero
            // because Unsubscribe cleared the map.
            if (channelList == null || channelList.Count == 0)
            {
                Unsubscribe();
                return _channelDictionary.Count;
            }

            // Same channels in the same order with the same range leaves existing subscriptions
            // untouched and returns their count.
            if (channelList != null && _channelList != null && _channelList.SequenceEqual(channelList) && range == Range)
            {
                return _channelDictionary.Count;
            }

            Unsubscribe();
            _channelList = channelList.Clone();
            Range = range;

            foreach (String channel in _channelList)
            {
                if (!String.IsNullOrEmpty(channel))
                {
                    string subscriptionString = CreateChannelSubscriptionString(channel, range);
                    // If no publisher is available the channel is skipped and not counted, so it
                    // gets no beam number.
                    IProcessedDataPublisher sonarProcessingManager = ServiceFactory.SonarProcessingManager(Integrator);
                    if (sonarProcessingManager != null)
                    {
                        int cookie = 0;


                        sonarProcessingManager.OpenSubscription(subscriptionString, this, ref cookie);
                        // Beam numbers count only successful subscriptions: for channels A, empty,
                        // B with both A and B succeeding, A gets beam 0, B gets beam 1 and 2 is
                        // returned.
                        if (cookie != 0)
                        {
                            ChannelInfo info = new ChannelInfo(channel, validBeamCount, cookie);
                            lock (syncLocker)
                            {
                                _channelDictionary.Add(cookie, info);
                            }
                            validBeamCount++;
                        }
                    }
                }
            }
            return validBeamCount;
        }

        private string CreateChannelSubscriptionString(string channel, double range)
        {
            // Range is written with two decimals in the invariant culture, so 12.5 always becomes
            // 12.50 with a period whatever the machine's locale.
            return string.Format("TvgData,ChannelID={0},TVGType=TVGUser,Range={1},Refresh=true",
                channel, range.ToString("F2", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Re-subscribes each open channel with the new range in place, keeping its cookie and so
        /// its beam number.
        /// </summary>
        public void UpdateSubscription(double range)
        {
            Range = range;
            IProcessedDataPublisher sonarProcessingManager = ServiceFactory.SonarProcessingManager(Integrator);
            if (sonarProcessingManager != null)
            {
                foreach (var channel in _channelDictionary)
                {
                    string channelName = channel.Value.ChannelName;
                    string subscriptionString = CreateChannelSubscriptionString(channelName, range);
                    sonarProcessingManager.ChangeDataSubscription(channel.Key, subscriptionString); 
                }
            }
        }

        #region private methods

        /// <summary>
        /// UnSubscribe previous subscriptions
        /// </summary>
        public void Unsubscribe()
        {
            IProcessedDataPublisher sonarProcessingManager = ServiceFactory.SonarProcessingManager(Integrator);
            if (sonarProcessingManager != null && _channelDictionary != null)
            {
                foreach (var channel in _channelDictionary)
                {
                    sonarProcessingManager.CloseDataSubscription(channel.Key);
                }
            }

            if (_channelDictionary != null)
            {
                lock (syncLocker)
                {
                    _channelDictionary.Clear();
                }
            }

            if (_channelList != null)
            {
                _channelList.Clear();
            }

        }

        #endregion

        public void NotifyDataChanged(int lCookie, int nBufLength, byte[] pBuf)
        {
            // Handlers of ChannelParcel run while the lock is held, so a slow handler also delays
            // Subscribe and Unsubscribe clearing or filling the map.
            lock (syncLocker)
            {
                ChannelParcelEventArgs eventArgs = CollectData(lCookie, nBufLength, pBuf);
                if (eventArgs != null)
                {
                    _loggerForTiming.Debug("Received echo data: PingNumber = {0} \t bufferlength = {1}\tBeamNumber = {2}\tChannelName = {3}",
                        eventArgs.PingNumber,
                        nBufLength, eventArgs.BeamNumber, eventArgs.ChannelName);

                    OnChannelParcel(eventArgs);
                }
            }
        }

        private bool IsValid(StructTvgPowerAngle sampleData)
        {
            // A sample count of zero or less is rejected because the count sizes the copied sample
            // array.
            if (sampleData.AmplitudeValues <= 0)
                return false;
            else
                return true;
        }

        private ChannelParcelEventArgs CollectData(int lCookie, int nBufLength, byte[] pBuf)
        {
            ChannelInfo channelInfo;
            // Callbacks for cookies not in the map, such as ones arriving after Unsubscribe,
            // produce no event.
            bool found = _channelDictionary.TryGetValue(lCookie, out channelInfo);
            if (!found)
            {
                MsgLog.LogDebugMessage("ChannelAggregator received unknown channel");
                return null;
            }

            StructTvgPowerAngle tvgPowerAngle = pBuf.Deserialize();
            if (!IsValid(tvgPowerAngle))
            {
                MsgLog.LogDebugMessage("ChannelAggregator: invalid TvgPowerAngle struct.");
                return null;
            }

            ChannelParcelEventArgs channelParcelEventArgs = new ChannelParcelEventArgs();
            channelParcelEventArgs.FanName = Name;
            channelParcelEventArgs.PingNumber = tvgPowerAngle.PingNumber;
            channelParcelEventArgs.StartIndex = (int)tvgPowerAngle.StartIndex;
            channelParcelEventArgs.TotalNumberOfSamplesForChannel = tvgPowerAngle.TotalValues;
            channelParcelEventArgs.BeamNumber = channelInfo.BeamNumber;
            channelParcelEventArgs.ChannelName = channelInfo.ChannelName;
            // Beams in fan is the current number of open channel subscriptions, not the length of
            // the requested channel list.
            channelParcelEventArgs.BeamsInFan = _channelDictionary.Count;

            // Only the first AmplitudeValues entries of the sample buffer are copied into a new
            // array of exactly that length.
            channelParcelEventArgs.Samples = new short[tvgPowerAngle.AmplitudeValues];
            Array.Copy(tvgPowerAngle.SampleDataElement, channelParcelEventArgs.Samples, tvgPowerAngle.AmplitudeValues);

            return channelParcelEventArgs;
        }
    }
}
