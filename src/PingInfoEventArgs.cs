/*
 * Carries one ping's number together with view range, vessel position, depth and attitude,
 * transducer offset and maximum signal value. PingInfoController fills it, and VesselDepth alone
 * also has a public setter.
 */
using System;
using Lornevia.CommonAndInterfaces.GeoTransform;

namespace Lornevia.ViewManagement.ProcessProxy
{
    public class PingInfoEventArgs : EventArgs, ICloneable
    {
        public PingInfoEventArgs(int pingNumber)
        {
            this.PingNumber = pingNumber;
        }

        /// <summary>
        /// Fixed by the constructor; the private setter is used only by DeepCopy.
        /// </summary>
        public int PingNumber { get; private set; }
        public double Range { get; internal set; }
        public double VesselLatitude { get; internal set; }
        public double VesselLongitude { get; internal set; }
        public double VesselDepth { get; set; }
        public double VesselHeading { get; internal set; }
        public double VesselPitch { get; internal set; }
        public double VesselRoll { get; internal set; }
        public Vector3 TransducerOffset { get; internal set; }
        public double MaximumSignalValue { get; internal set; }

        #region Implementation of ICloneable

        /// <summary>
        /// Returns a memberwise copy of the same type; callers must cast the object result back to
        /// PingInfoEventArgs.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
        #region Deep copy

        public PingInfoEventArgs DeepCopy()
        {
            // Starts from a memberwise copy and then assigns every property again from this
            // instance before returning the new object.
            PingInfoEventArgs ret = (PingInfoEventArgs)MemberwiseClone();
            ret.PingNumber = PingNumber;
            ret.Range = Range;
            ret.VesselLatitude = VesselLatitude;
            ret.VesselLongitude = VesselLongitude;
            ret.VesselDepth = VesselDepth;
            ret.VesselHeading = VesselHeading;
            ret.VesselPitch = VesselPitch;
            ret.VesselRoll = VesselRoll;
            ret.TransducerOffset = TransducerOffset;
            ret.MaximumSignalValue = MaximumSignalValue;
            return ret;
        }

        #endregion
    }
}
