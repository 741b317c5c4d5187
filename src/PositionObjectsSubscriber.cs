/*
 * Bridges position objects between a client and a parameter server. Five parameters are bound
 * under PositionObjectsManager and subscribed with ServerApplicationPrefix. Client requests come
 * in through the paired PositionObjectsAdapter and are written to those parameters. Changes flow
 * the other way too: a new objects XML value is decoded and its events are raised on the adapter
 * through the Dispatcher, while a removal value is raised on the adapter directly, on the
 * notifying thread. SetupSubscription subscribes and then requests a full poll.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
using Lornevia.CommonAndInterfaces.Utility.PositionObjects;

namespace Lornevia.ViewManagement.ProcessProxy
{   
    public class PositionObjectsSubscriber : IPositionObjectsSubscriber, IProxySubscriber, IComponentInfo
    {
        private readonly System.IServiceProvider _integrator;
        
        private readonly ParameterProxySet _parameterSet;

        readonly StringParameterProxy _positionObjectsXml;
        readonly BoolParameterProxy _pollPositionObjects;
        readonly IntParameterProxy _removePositionObject;
        readonly StringParameterProxy _exportToCSI2;
        readonly StringParameterProxy _exportToFile;

        private System.Windows.Threading.Dispatcher _dispatcher;

        public PositionObjectsSubscriber(System.IServiceProvider integrator, System.Windows.Threading.Dispatcher dispatcher)
        {
            _integrator = integrator;
            Dispatcher = dispatcher;
            // The adapter is given this instance, so its calls route back here and decoded events
            // are raised on that same adapter.
            PositionObjectsAdapter = new PositionObjectsAdapter(this);

            Name = "PositionObjectsSubscriber";
            Description = "Position Objects Subscriber";
            ServerApplicationPrefix = "local";

            _positionObjectsXml = new StringParameterProxy();
            _pollPositionObjects = new BoolParameterProxy();
            _removePositionObject = new IntParameterProxy();
            _exportToCSI2 = new StringParameterProxy();
            _exportToFile = new StringParameterProxy();

            // Each proxy is initialised with its path and added to the set, so one Subscribe or
            // Unsubscribe covers all five.
            _parameterSet = new ParameterProxySet(ServiceFactory.ParameterServer(_integrator));
            _parameterSet.Add(_positionObjectsXml.Initialize("PositionObjectsManager/PositionObjects"));
            _parameterSet.Add(_pollPositionObjects.Initialize("PositionObjectsManager/PollPositionObjects"));
            _parameterSet.Add(_removePositionObject.Initialize("PositionObjectsManager/RemovePositionObject"));
            _parameterSet.Add(_exportToCSI2.Initialize("PositionObjectsManager/ExportToCSI2"));
            _parameterSet.Add(_exportToFile.Initialize("PositionObjectsManager/ExportToFile"));

            // Only the objects XML and the removal id are observed; the poll and export parameters
            // are only written.
            _positionObjectsXml.ValueChangeEvent += PositionObjectsXmlValueChangeEvent;
            _removePositionObject.ValueChangeEvent += RemovePositionObjectValueChangeEvent;
        }

        public System.Windows.Threading.Dispatcher Dispatcher
        {
            get { return _dispatcher; }
            set { _dispatcher = value; }
        }

        private void RemovePositionObjectValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            // Default-value changes are not treated as removal requests.
            if (args.changeType == ParameterProxy.ChangeType.DefaultValueChanged)
                return;

            // The value passes through Convert.ToInt32 and a cast to uint, so 4 becomes uniqueId
            // 4; the event is raised without the Dispatcher.
            var removePositionEventArgs = new RemovePositionObjectEventArgs((uint)System.Convert.ToInt32(args.parameterValue));
            PositionObjectsAdapter.FireOnRemovePositionObjectData(removePositionEventArgs);
        }

        public string ServerApplicationPrefix { get; set; }
        public IPositionObjectsAdapter PositionObjectsAdapter { get; internal set; }
        
        public void SetupSubscription()
        {
            // The set is unsubscribed before subscribing with the current prefix. The poll then
            // asks for all objects, since they are otherwise published only on change.
            _parameterSet.Unsubscribe();

            _parameterSet.Subscribe(ServerApplicationPrefix);
            PollPositionObjects();
        }

        private void PositionObjectsXmlValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.changeType == ParameterProxy.ChangeType.DefaultValueChanged)
                return;

            // Parsing runs here on the notifying thread, so malformed XML throws from this handler
            // before anything is queued; only the firing moves to the Dispatcher thread.
            var objectsDecoder = new PositionObjectsXmlDecoder(args.parameterValue.ToString());

            // With no Dispatcher the decoded objects are never fired.
            if (Dispatcher != null)
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Windows.Threading.DispatcherOperationCallback) delegate
                                                                                                                                                {
                                                                                                                                                    objectsDecoder.FireOnData(PositionObjectsAdapter);
                                                                                                                                                    return null;
                                                                                                                                                }, null);
            }
        }

        public void CloseAllSubscriptions()
        {

        }

        public void PollPositionObjects()
        {
            // Writing true and accepting it is the poll request; every write in this class pairs
            // SetValue with AcceptChanges.
            _pollPositionObjects.SetValue(true);
            _pollPositionObjects.AcceptChanges();
        }

        public void RemovePositionObject(uint positionObjectUniqueId)
        {
            // The uint id is cast to int to fit the int parameter.
            _removePositionObject.SetValue((int)positionObjectUniqueId);
            _removePositionObject.AcceptChanges();
        }

        public void AddPositionObject(IPositionObject positionObject)
        {
            // Add and Update write identical content: the object's XML wrapped in an Objects
            // element on the same parameter.
            UpdatePositionObjectsParameter(PositionObjectsUtilities.MakePositionObjectXml(positionObject), _positionObjectsXml);
        }

        public void UpdatePositionObject(IPositionObject positionObject)
        {
            UpdatePositionObjectsParameter(PositionObjectsUtilities.MakePositionObjectXml(positionObject), _positionObjectsXml);
        }

        public void ExportToCSI2(string list)
        {
            _exportToCSI2.SetValue(list);
            _exportToCSI2.AcceptChanges();
        }

        public void ExportToFile(IEnumerable<IViewPositionObject> list)
        {
            var positionObjectXml = CreateSelectedMarkerXElement(list);
            _exportToFile.SetValue(positionObjectXml.ToString());
            _exportToFile.AcceptChanges();
        }

        /// <summary>
        /// Take one object with Id 1, UniqueIdentifier 7 and null Comments. It yields a Markers
        /// element holding one Marker with ID 1 and UID 7, Latitude, Longitude and AbsoluteDepth
        /// children, and an empty Comment. An empty list yields an empty Markers element.
        /// </summary>
        private XElement CreateSelectedMarkerXElement(IEnumerable<IViewPositionObject> list)
        {
            return new XElement("Markers",
                                    from a in list
                                    select new XElement("Marker",
                                        new XAttribute("ID", a.Id),
                                        new XAttribute("UID", a.UniqueIdentifier),
                                        new XElement("Latitude", a.Latitude),
                                        new XElement("Longitude", a.Longitude),
                                        new XElement("AbsoluteDepth", a.AbsoluteDepth),
                                        new XElement("Comment", a.Comments ?? string.Empty)));
        }

        /// <summary>
        /// Builds the Objects root that the decoder reads, so the given Object element becomes its
        /// only child; capacity 100 is only the builder's starting size.
        /// </summary>
        internal void UpdatePositionObjectsParameter(string positionObjectXml, IStringParameterProxy positionObjectsXml)
        {
            var xmlStringBuilder = new StringBuilder(100);
            xmlStringBuilder.Append("<Objects>");
            xmlStringBuilder.Append(positionObjectXml);
            xmlStringBuilder.Append("</Objects>");
            positionObjectsXml.SetValue(xmlStringBuilder.ToString());
            positionObjectsXml.AcceptChanges();
        }

        #region IComponentInfo Members
        public string Name { get; set; }
        public int Id { get; set; }
        public string Description { get; set; }

        public IEnumerable Children
        {
            get { return null; }
        }

        public object GetChildByName(string child)
        {
            return null;
        }

        #endregion
    }
}
