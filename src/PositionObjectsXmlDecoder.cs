/*
 * Turns one Objects XML string into event arguments and later replays them on an adapter. The
 * constructor parses the string once. It collects one argument per Object element and one removal
 * argument per RemoveObject element. FireOnData raises them, and since the lists are never cleared
 * it can be called more than once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility;
using Lornevia.CommonAndInterfaces.Utility.PositionObjects;

namespace Lornevia.ViewManagement.ProcessProxy
{

    public class PositionObjectsXmlDecoder
    {
        private readonly List<IPositionObject> _positionObjects = new List<IPositionObject>(5);
        private readonly List<IRemovePositionObject> _removePositionObjects = new List<IRemovePositionObject>(5);

        /// <summary>
        /// Create a new PositionObjectsXmlDecoder
        /// </summary>
        /// <param name="positionObjectXml">The <see cref="IPositionObject"/>s converted to a string</param>
        /// <remarks>The positionObjectXml have the below format<code>
        /// <Objects>
        ///    <Object type="Marker" id="1" uid="1" lat="57.1645" lon="12.66916666" depth="1" range="|#undef|" bearing="0" rate="|#undef|" course="|#undef|" speed="|#undef|" comments="" isobjecthighlighted="0" alarmstate="2" alarmCondition=""/>
        ///    <Object type="Marker" id="4" uid="4" lat="57.1645" lon="12.68666666" depth="1" range="|#undef|" bearing="0" rate="|#undef|" course="|#undef|" speed="|#undef|" comments="" isobjecthighlighted="0" alarmstate="2" alarmCondition=""/>
        ///    <RemoveObject uid="4" /> 
        ///</Objects></code></remarks>
        public PositionObjectsXmlDecoder(string positionObjectXml)
        {
            var xmlDocument = new XmlDocument();
            // A null XmlResolver stops loading from fetching external resources such as external
            // DTDs or entities.
            xmlDocument.XmlResolver = null;

            // Null or empty input leaves both lists empty, so FireOnData raises nothing; malformed
            // non-empty input makes LoadXml throw.
            if (string.IsNullOrEmpty(positionObjectXml))
                return;

            xmlDocument.LoadXml(positionObjectXml);

            // The path is relative to the document, so elements are found only when the root is
            // Objects.
            var objectNodes = xmlDocument.SelectNodes("Objects/Object");

            if (objectNodes != null)
            {
                // The query is lazy; each node's attributes are converted when the foreach below
                // enumerates it.
                var positions = from a in objectNodes.Cast<XmlNode>()
                                select new PositionObjectEventArgs(
                                    PositionObjectsUtilities.ConvertToType(a, "type"),
                                    PositionObjectsUtilities.ConvertToInt(a, "id"),
                                    PositionObjectsUtilities.ConvertToUInt(a, "uid"),
                                    PositionObjectsUtilities.ConvertToDouble(a, "lat"),
                                    PositionObjectsUtilities.ConvertToDouble(a, "lon"),
                                    PositionObjectsUtilities.ConvertToDouble(a, "depth"),
                                    PositionObjectsUtilities.ConvertToDouble(a, "range"),
                                    PositionObjectsUtilities.ConvertToDouble(a, "bearing"),
                                    PositionObjectsUtilities.ConvertToDouble(a, "rate"),
                                    PositionObjectsUtilities.ConvertToDouble(a, "course"),
                                    PositionObjectsUtilities.ConvertToDouble(a, "speed"),
                                    PositionObjectsUtilities.ConvertToString(a, "comments"),
                                    PositionObjectsUtilities.ConvertToBoolean(a, "isobjecthighlighted"),
                                    PositionObjectsUtilities.ConvertToAlarmState(a, "alarmstate"));

                foreach (var position in positions)
                    _positionObjects.Add(position);
            }

            objectNodes = xmlDocument.SelectNodes("Objects/RemoveObject");
            if (objectNodes != null)
            {
                foreach (XmlNode node in objectNodes)
                {
                    // Each RemoveObject contributes only its uid attribute.
                    _removePositionObjects.Add(new RemovePositionObjectEventArgs(System.Convert.ToUInt32(XmlUtilites.GetXmlAttribute(node, "uid"))));
                }
            }
        }

        /// <summary>
        /// Fire the created <see cref="IPositionObject"/>s on <see cref="IPositionObjectsAdapter"/>
        /// </summary>
        /// <param name="positionObjectsAdapter">The <see cref="IPositionObjectsAdapter"/> where the <see cref="IPositionObject"/>s should be fired on</param>
        public void FireOnData(IPositionObjectsAdapter positionObjectsAdapter)
        {
            // Objects whose UniqueIdentifier has no value stay in the list but are never fired.
            foreach (var positionObject in _positionObjects.Where(positionObject => positionObject.UniqueIdentifier.HasValue))
            {
                positionObjectsAdapter.FireOnPositionObjectData(positionObject);
            }

            // Removals are raised after every update, whatever the document order. For the sample
            // in the remarks, objects 1 and 4 are fired, then the removal of 4.
            foreach (var removePositionObject in _removePositionObjects)
            {
                positionObjectsAdapter.FireOnRemovePositionObjectData(removePositionObject);
            }
        }
    }
}
