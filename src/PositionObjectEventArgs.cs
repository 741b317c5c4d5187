/*
 * Carries one position object as event arguments: the class derives from EventArgs and implements
 * IPositionObject, and its constructor stores each argument in the property of the same name.
 * Every value except Comments is nullable, so a field that is not known can be passed as null.
 */
using System;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.ViewManagement.ProcessProxy
{
    public class PositionObjectEventArgs : EventArgs, IPositionObject
    {
        /// <summary>
        /// No argument is checked or converted; a null, including a null Comments, is stored as it
        /// is.
        /// </summary>
        public PositionObjectEventArgs(PositionObjectType? type, int? id, uint? uniqueIdentifier, double? latitude, double? longitude,
            double? depth, double? range, double? bearing, double? rate, double? course, double? speed, string comments,
            bool? isObjectHighlighted, SaAlarmState? alarmState)
        {
            Type = type;
            Id = id;
            UniqueIdentifier = uniqueIdentifier;
            Latitude = latitude;
            Longitude = longitude;
            Depth = depth;
            Range = range;
            Bearing = bearing;
            Rate = rate;
            Course = course;
            Speed = speed;
            Comments = comments;
            IsObjectHighlighted = isObjectHighlighted;
            AlarmState = alarmState;
        }

        /// <summary>
        /// The setters are public although IPositionObject asks only for getters, so code holding
        /// this class can change a value after the event has been raised.
        /// </summary>
        public PositionObjectType? Type { get; set; }
        public int? Id { get; set; }
        public uint? UniqueIdentifier { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public double? Depth { get; set; }
        public double? Range { get; set; }
        public double? Bearing { get; set; }
        public double? Rate { get; set; }
        public double? Course { get; set; }
        public double? Speed { get; set; }
        public string Comments { get; set; }
        public bool? IsObjectHighlighted { get; set; }
        public SaAlarmState? AlarmState { get; set; }
    }
}
