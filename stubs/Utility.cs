// Stand-in for the sonar's utility library (Lornevia.CommonAndInterfaces.Utility and its Logging
// and PositionObjects namespaces).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.CommonAndInterfaces.Utility
{
    /// <summary>
    /// The fans to show.
    /// </summary>
    public class FanDisplayInfoCollection : List<IFanDisplayInfo>, IFanDisplayInfoCollection
    {
    }

    public static class XmlUtilites
    {
        /// <summary>
        /// The value of an attribute, or null when the node lacks it.
        /// </summary>
        public static string GetXmlAttribute(XmlNode node, string attributeName)
        {
            var attribute = node.Attributes == null ? null : node.Attributes[attributeName];
            return attribute == null ? null : attribute.Value;
        }
    }

    public static class RawSerializing
    {
        /// <summary>
        /// Reads a sequential structure from the start of a buffer.
        /// </summary>
        public static object Deserialize(byte[] buffer, Type type)
        {
            if (buffer.Length < Marshal.SizeOf(type))
            {
                throw new ArgumentException("Buffer is shorter than " + type.Name);
            }
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure(handle.AddrOfPinnedObject(), type);
            }
            finally
            {
                handle.Free();
            }
        }
    }
}

namespace Lornevia.CommonAndInterfaces.Utility.Logging
{
    public static class MsgLog
    {
        public static void LogDebugMessage(string message)
        {
            Trace.WriteLine(message);
        }
    }
}

namespace Lornevia.CommonAndInterfaces.Utility.PositionObjects
{
    /// <summary>
    /// Writes and reads the &lt;Object .../&gt; elements of the position objects parameter.
    /// A missing attribute or "|#undef|" is no value.
    /// </summary>
    public static class PositionObjectsUtilities
    {
        private const string Undefined = "|#undef|";

        #region Writing

        public static string MakePositionObjectXml(IPositionObject positionObject)
        {
            var element = new XElement("Object",
                new XAttribute("type", Format(positionObject.Type)),
                new XAttribute("id", Format(positionObject.Id)),
                new XAttribute("uid", Format(positionObject.UniqueIdentifier)),
                new XAttribute("lat", Format(positionObject.Latitude)),
                new XAttribute("lon", Format(positionObject.Longitude)),
                new XAttribute("depth", Format(positionObject.Depth)),
                new XAttribute("range", Format(positionObject.Range)),
                new XAttribute("bearing", Format(positionObject.Bearing)),
                new XAttribute("rate", Format(positionObject.Rate)),
                new XAttribute("course", Format(positionObject.Course)),
                new XAttribute("speed", Format(positionObject.Speed)),
                new XAttribute("comments", positionObject.Comments ?? string.Empty),
                new XAttribute("isobjecthighlighted", positionObject.IsObjectHighlighted == true ? "1" : "0"),
                new XAttribute("alarmstate", positionObject.AlarmState.HasValue ? ((int)positionObject.AlarmState.Value).ToString(CultureInfo.InvariantCulture) : Undefined),
                new XAttribute("alarmCondition", string.Empty));
            return element.ToString(SaveOptions.DisableFormatting);
        }

        private static string Format<T>(T? value) where T : struct
        {
            return value.HasValue ? Convert.ToString(value.Value, CultureInfo.InvariantCulture) : Undefined;
        }

        #endregion

        #region Reading

        public static PositionObjectType? ConvertToType(XmlNode node, string attributeName)
        {
            PositionObjectType type;
            return Enum.TryParse(Read(node, attributeName), out type) ? type : (PositionObjectType?)null;
        }

        public static int? ConvertToInt(XmlNode node, string attributeName)
        {
            int value;
            return int.TryParse(Read(node, attributeName), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
        }

        public static uint? ConvertToUInt(XmlNode node, string attributeName)
        {
            uint value;
            return uint.TryParse(Read(node, attributeName), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (uint?)null;
        }

        public static double? ConvertToDouble(XmlNode node, string attributeName)
        {
            double value;
            return double.TryParse(Read(node, attributeName), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : (double?)null;
        }

        public static string ConvertToString(XmlNode node, string attributeName)
        {
            return Read(node, attributeName);
        }

        public static bool? ConvertToBoolean(XmlNode node, string attributeName)
        {
            var value = ConvertToInt(node, attributeName);
            return value.HasValue ? value.Value != 0 : (bool?)null;
        }

        public static SaAlarmState? ConvertToAlarmState(XmlNode node, string attributeName)
        {
            var value = ConvertToInt(node, attributeName);
            return value.HasValue ? (SaAlarmState)value.Value : (SaAlarmState?)null;
        }

        private static string Read(XmlNode node, string attributeName)
        {
            var value = XmlUtilites.GetXmlAttribute(node, attributeName);
            return value == Undefined ? null : value;
        }

        #endregion
    }
}
