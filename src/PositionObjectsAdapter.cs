using System.Collections.Generic;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.ViewManagement.ProcessProxy
{
    /// <summary>
    /// This <see cref="IPositionObjectsAdapter"/> will be called from client.
    /// </summary>
    public class PositionObjectsAdapter : IPositionObjectsAdapter
    {
        #region explicit implementations

        /// <summary>
        /// Raised when <see cref="IPositionObject"/> has changed.
        /// </summary>
        public event PositionObjectDataEventHandler OnPositionObjectData;

        /// <summary>
        /// Raised when an <see cref="IPositionObject"/> has to be highlighted.
        /// </summary>
        public event HighlightPositionObjectEventHandler OnHighlightPositionObject;
        
        /// <summary>
        /// Fire an <see cref="PositionObjectDataEventHandler"/> to indicate that <see cref="IPositionObject"/> has changed.
        /// </summary>
        /// <param name="positionObjectDataEventArgs">The arguments for the event</param>
        public void FireOnPositionObjectData(IPositionObject positionObjectDataEventArgs)
        {
            // With no subscriber attached the call does nothing, so a change fired before a client
            // subscribes is simply dropped.
            if (OnPositionObjectData != null)
            {
                OnPositionObjectData(positionObjectDataEventArgs);
            }
        }

        /// <summary>
        /// Raised when <see cref="IRemovePositionObject"/> has to be removed.
        /// </summary>
        public event RemovePositionObjectDataEventHandler OnRemovePositionObjectData;

        /// <summary>
        /// Fire an <see cref="RemovePositionObjectDataEventHandler"/> to indicatet that <see cref="IPositionObject"/> has to be removed.
        /// </summary>
        /// <param name="removePositionObjectDataEventArgs">The arguments for the event</param>
        public void FireOnRemovePositionObjectData(IRemovePositionObject removePositionObjectDataEventArgs)
        {
            // Same rule as above: a removal fired while nothing is subscribed has no effect.
            if (OnRemovePositionObjectData != null)
            {
                OnRemovePositionObjectData(removePositionObjectDataEventArgs);
            }
        }

        /// <summary>
        /// Fire an <see cref="HighlightPositionObjectEventHandler"/> to indicate that <see cref="IPositionObject"/> has to be highlighted.
        /// </summary>
        /// <param name="sender">PositionObjectsParameter sender.</param>
        /// <param name="uniqueId">The uniqueId for <see cref="IPositionObject"/>.</param>
        public void FireOnHighlightPositionObject(object sender, uint uniqueId)
        {
            // Sender and id go to subscribers unchanged; with no subscriber nothing happens.
            if (OnHighlightPositionObject != null)
            {
                OnHighlightPositionObject(sender, uniqueId);
            }
        }

        /// <summary>
        /// <see cref="IPositionObject"/>s are published on change.
        /// To get all <see cref="IPositionObject"/>s set a poll for them.
        /// </summary>
        public void PollPositionObjects()
        {
            // Nothing is returned here; the request is only passed on to the current subscriber.
            PositionObjectsSubscriber.PollPositionObjects();
        }

        /// <summary>
        /// Removes an <see cref="IPositionObject"/> with given uniqueId.
        /// </summary>
        /// <param name="positionObjectUniqueId">The uniqe identifier for <see cref="IPositionObject"/></param>
        /// <remarks>This event will cause <see cref="PositionObjectsSubscriber"/> to raise <see cref="OnRemovePositionObjectData"/>.</remarks>
        public void RemovePositionObject(uint positionObjectUniqueId)
        {
            PositionObjectsSubscriber.RemovePositionObject(positionObjectUniqueId);
        }
        #endregion

        /// <summary>
        /// Constructor for <see cref="PositionObjectsAdapter"/>.
        /// </summary>
        /// <param name="positionObjectsSubscriber">A <see cref="IPositionObjectsSubscriber"/>.</param>
        public PositionObjectsAdapter(IPositionObjectsSubscriber positionObjectsSubscriber)
        {
            // A null subscriber is accepted here but makes every forwarding method throw
            // NullReferenceException.
            PositionObjectsSubscriber = positionObjectsSubscriber;
        }


        /// <summary>
        /// Each forwarding method reads this at call time, so replacing it sends later calls to the
        /// new subscriber.
        /// </summary>
        public IPositionObjectsSubscriber PositionObjectsSubscriber
        {
            get;
            set;
        }


        /// <summary>
        /// Add, update and export calls pass their arguments on unchanged, with no checks of their
        /// own.
        /// </summary>
        public void AddPositionObject(IPositionObject positionObject)
        {
            PositionObjectsSubscriber.AddPositionObject(positionObject);
        }

        public void UpdatePositionObject(IPositionObject positionObject)
        {
            PositionObjectsSubscriber.UpdatePositionObject(positionObject);
        }

        public void ExportToCSI2(string list)
        {
            PositionObjectsSubscriber.ExportToCSI2(list);
        }

        public void ExportToFile(IEnumerable<IViewPositionObject> list)
        {
            PositionObjectsSubscriber.ExportToFile(list);
        }
    }
}
