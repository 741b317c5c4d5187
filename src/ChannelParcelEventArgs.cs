using System;
using System.Linq;

namespace Lornevia.ViewManagement.ProcessProxy
{
    /// <summary>
    /// Carries one slice of a channel's samples. Samples begins at StartIndex within
    /// TotalNumberOfSamplesForChannel. For example, StartIndex 512 with 256 samples covers indices
    /// 512 to 767. No setter checks these values against each other.
    /// </summary>
    public class ChannelParcelEventArgs : EventArgs
    {
        public ChannelParcelEventArgs()
        {
        }

        #region Properties
        public string FanName { get; set; }
        /// <summary>
        /// The name of the transducer this data belongs to
        /// </summary>
        public string ChannelName { get; set; }
        /// <summary>
        /// Ping Number
        /// </summary>
        public int PingNumber { get; set; }
        /// <summary>
        /// The channel within the transducer
        /// </summary>
        public int BeamNumber { get; set; }
        /// <summary>
        /// The starting index of the sample arrays within the complete set of samples from a channel
        /// </summary>
        public int StartIndex { get; set; }
        /// <summary>
        /// Total number of samples from the complete set 
        /// </summary>
        public int TotalNumberOfSamplesForChannel { get; set; }
        /// <summary>
        /// Total number of channels registered for the fan.
        /// </summary>
        public int BeamsInFan { get; set; }
        /// <summary>
        /// The beam samples for the location defineded above
        /// </summary>
        public Int16[] Samples { get; set; }
        #endregion
    }
}
