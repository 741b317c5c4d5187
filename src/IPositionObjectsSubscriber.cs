using System;
using System.Collections.Concurrent;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
using System.Collections.Generic;


namespace Lornevia.ViewManagement.ProcessProxy
{
    /// <summary>
    /// Subscriber interface
    /// </summary>
    public interface IPositionObjectsSubscriber : IProxySubscriber, IComponentInfo
    {
        /// <summary>
        /// Read position objects from this adapter after PollPositionObjects has filled it.
        /// </summary>
        IPositionObjectsAdapter PositionObjectsAdapter { get; }

        /// <summary>
        /// Poll the whole list of position objects.
        /// Will be populated to PositionObjectsAdapter.PositionObjects
        /// </summary>
        void PollPositionObjects();

        /// <summary>
        /// Remove the position object with specified id.
        /// </summary>
        /// <param name="positionObjectUniqueId">
        /// The id for the position that will be removed.
        /// </param>
        void RemovePositionObject(UInt32 positionObjectUniqueId);

        /// <summary>
        /// Add a new position object to the process controller.
        /// </summary>
        /// <param name="positionObject"></param>
        void AddPositionObject(IPositionObject positionObject);

        /// <summary>
        /// Update an exiting position object in the process controller.
        /// </summary>
        /// <param name="positionObject"></param>
        void UpdatePositionObject(IPositionObject positionObject);

         // Export the list to CSI2 file.
        void ExportToCSI2(string list);

         // Export the list to file.
        void ExportToFile(IEnumerable<IViewPositionObject> list);
    }
}
