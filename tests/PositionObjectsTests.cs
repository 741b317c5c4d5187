/*
 * Exercises the position-object adapter in both directions. Objects added through the adapter, or
 * written as XML to the PositionObjects parameter, come back through its events, and its remove,
 * poll and export calls write their own parameters. Added and parsed objects are delivered on the
 * host dispatcher, so each test that expects them calls Host.Flush first.
 */
using System.Collections.Generic;
using System.Threading;
using System.Xml.Linq;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Xunit;

namespace Lornevia.ViewManagement.ProcessProxy.Tests
{
    public class PositionObjectsTests
    {
        /// <summary>
        /// A minimal object passed to ExportToFile; only the properties the export check sets carry
        /// values.
        /// </summary>
        private class ViewPositionObject : IViewPositionObject
        {
            public int Id { get; set; }
            public uint UniqueIdentifier { get; set; }
            public double Latitude { get; set; }
            public double Longitude { get; set; }
            public double AbsoluteDepth { get; set; }
            public string Comments { get; set; }
        }

        private readonly IPositionObjectsAdapter _adapter = Host.Manager.PositionObjectsAdapter();
        private readonly List<IPositionObject> _objects = new List<IPositionObject>();
        private readonly List<uint> _removed = new List<uint>();
        /// <summary>
        /// Holds the thread that delivered the last added object, so it can be compared with the
        /// dispatcher's thread.
        /// </summary>
        private Thread _eventThread;

        public PositionObjectsTests()
        {
            _adapter.OnPositionObjectData += o => { _objects.Add(o); _eventThread = Thread.CurrentThread; };
            _adapter.OnRemovePositionObjectData += r => _removed.Add(r.UniqueIdentifier);
        }

        [Fact]
        public void AddedObjectComesBackOnTheDispatcherWithItsValues()
        {
            // The arguments map in order to type, id 3, uid 12, latitude, longitude, depth, range,
            // bearing, rate, course, speed, comments, highlight and alarm state. Range and rate
            // are null to check that missing values stay null.
            var added = new PositionObjectEventArgs(PositionObjectType.Marker, 3, 12, 57.1645, 12.66916, 1.5, null, 0.0,
                null, 90.0, 2.5, "wreck & \"rock\"", true, SaAlarmState.On);

            _adapter.AddPositionObject(added);
            // Without the flush, the queued event would not yet have reached the handler.
            Host.Flush();

            var received = Assert.Single(_objects);
            Assert.Same(Host.Dispatcher.Thread, _eventThread);
            Assert.Equal(PositionObjectType.Marker, received.Type);
            Assert.Equal(3, received.Id);
            Assert.Equal(12u, received.UniqueIdentifier);
            Assert.Equal(new double?[] { 57.1645, 12.66916, 1.5, null, 0.0, null, 90.0, 2.5 },
                new[] { received.Latitude, received.Longitude, received.Depth, received.Range, received.Bearing, received.Rate, received.Course, received.Speed });
            // The ampersand and quotes in the comment text must come back unchanged.
            Assert.Equal("wreck & \"rock\"", received.Comments);
            Assert.True(received.IsObjectHighlighted);
            Assert.Equal(SaAlarmState.On, received.AlarmState);
        }

        [Fact]
        public void ObjectWithoutUidIsDroppedAndRemoveObjectIsReported()
        {
            // The Object element carries no usable uid, so it is dropped without an event, while
            // the RemoveObject element still reports uid 4.
            Host.Set("PositionObjectsManager/PositionObjects",
                "<Objects><Object type=\"Marker\" id=\"1\" uid=\"|#undef|\" lat=\"57\" lon=\"12\"/><RemoveObject uid=\"4\"/></Objects>");
            Host.Flush();

            Assert.Empty(_objects);
            Assert.Equal(new[] { 4u }, _removed);
        }

        [Fact]
        public void RemovePollAndExportsWriteTheirParameters()
        {
            // RemovePositionObject raises the remove event directly as well as writing its
            // parameter, which is why _removed holds 7 without a flush.
            _adapter.RemovePositionObject(7);
            _adapter.PollPositionObjects();
            _adapter.ExportToCSI2("1;2");
            _adapter.ExportToFile(new[] { new ViewPositionObject { Id = 1, UniqueIdentifier = 9, Latitude = 57.5, Longitude = 12.25, AbsoluteDepth = 30 } });

            Assert.Equal(new[] { 7u }, _removed);
            Assert.Equal(7, Host.ParameterServer.GetValue("local", "PositionObjectsManager/RemovePositionObject"));
            Assert.Equal(1, Host.ParameterServer.GetValue("local", "PositionObjectsManager/PollPositionObjects"));
            Assert.Equal("1;2", Host.ParameterServer.GetValue("local", "PositionObjectsManager/ExportToCSI2"));
            // ExportToFile writes an XML document whose Marker element has a UID attribute and
            // child elements. An AbsoluteDepth of 30 is written as "30", and a null Comments
            // becomes an empty Comment element.
            var marker = XElement.Parse((string)Host.ParameterServer.GetValue("local", "PositionObjectsManager/ExportToFile")).Element("Marker");
            Assert.Equal("9", marker.Attribute("UID").Value);
            Assert.Equal("30", marker.Element("AbsoluteDepth").Value);
            Assert.Equal(string.Empty, marker.Element("Comment").Value);
        }
    }
}
