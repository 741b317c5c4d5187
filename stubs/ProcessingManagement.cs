// Stand-in for the sonar's processing managers (Lornevia.CommonAndInterfaces.Interop.ProcessingManagement):
// a publisher of processed data that keeps subscriptions by cookie and delivers published buffers to them.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Lornevia.CommonAndInterfaces.Interop.ProcessingManagement
{
    /// <summary>
    /// Receives processed data.
    /// </summary>
    public interface IProcessedDataSubscriber
    {
        void NotifyDataChanged(int lCookie, int nBufLength, byte[] pBuf);
    }

    /// <summary>
    /// Publishes processed data to subscriptions described by a string such as "TvgData,ChannelID=Ch1,...".
    /// </summary>
    [Guid("6A0C3E21-5B7D-4F02-9E41-2C1D7B8A9F01")]
    public interface IProcessedDataPublisher
    {
        void OpenSubscription(string subscription, IProcessedDataSubscriber subscriber, ref int cookie);
        void ChangeDataSubscription(int cookie, string subscription);
        void CloseDataSubscription(int cookie);
    }

    /// <summary>
    /// The sonar processing manager.
    /// </summary>
    [Guid("6A0C3E21-5B7D-4F02-9E41-2C1D7B8A9F02")]
    public interface ISonarProcessingMgr
    {
    }

    /// <summary>
    /// The bottom profile manager.
    /// </summary>
    [Guid("6A0C3E21-5B7D-4F02-9E41-2C1D7B8A9F03")]
    public interface IBottomProfileManager
    {
    }

    /// <summary>
    /// In-memory processed-data publisher, served as sonar processing manager and bottom profile manager.
    /// </summary>
    public class ProcessedDataPublisher : IProcessedDataPublisher, ISonarProcessingMgr, IBottomProfileManager
    {
        private readonly object _lock = new object();
        private readonly Dictionary<int, KeyValuePair<string, IProcessedDataSubscriber>> _subscriptions =
            new Dictionary<int, KeyValuePair<string, IProcessedDataSubscriber>>();
        private int _lastCookie;

        /// <summary>
        /// The open subscription strings by cookie.
        /// </summary>
        public IDictionary<int, string> Subscriptions
        {
            get
            {
                lock (_lock)
                {
                    return _subscriptions.ToDictionary(s => s.Key, s => s.Value.Key);
                }
            }
        }

        public void OpenSubscription(string subscription, IProcessedDataSubscriber subscriber, ref int cookie)
        {
            lock (_lock)
            {
                cookie = ++_lastCookie;
                _subscriptions[cookie] = new KeyValuePair<string, IProcessedDataSubscriber>(subscription, subscriber);
            }
        }

        public void ChangeDataSubscription(int cookie, string subscription)
        {
            lock (_lock)
            {
                if (_subscriptions.ContainsKey(cookie))
                {
                    _subscriptions[cookie] = new KeyValuePair<string, IProcessedDataSubscriber>(subscription, _subscriptions[cookie].Value);
                }
            }
        }

        public void CloseDataSubscription(int cookie)
        {
            lock (_lock)
            {
                _subscriptions.Remove(cookie);
            }
        }

        /// <summary>
        /// Delivers a buffer to each open subscription whose string begins with <paramref name="dataTypeAndKey"/>,
        /// e.g. "TvgData,ChannelID=Ch1" or "BottomProfile,FanID=Port".
        /// </summary>
        public void Publish(string dataTypeAndKey, byte[] buffer)
        {
            List<KeyValuePair<int, IProcessedDataSubscriber>> targets;
            lock (_lock)
            {
                targets = _subscriptions
                    .Where(s => s.Value.Key == dataTypeAndKey || s.Value.Key.StartsWith(dataTypeAndKey + ","))
                    .Select(s => new KeyValuePair<int, IProcessedDataSubscriber>(s.Key, s.Value.Value))
                    .ToList();
            }
            foreach (var target in targets)
            {
                target.Value.NotifyDataChanged(target.Key, buffer.Length, buffer);
            }
        }
    }
}
