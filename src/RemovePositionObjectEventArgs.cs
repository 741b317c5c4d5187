/*
 * Carries the unique identifier of a position object to remove, as built by the decoder and the
 * subscriber's removal handler.
 */
using System;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.ViewManagement.ProcessProxy
{
    public class RemovePositionObjectEventArgs : EventArgs, IRemovePositionObject
    {
        public RemovePositionObjectEventArgs(uint uniqueIdentifier)
        {
            UniqueIdentifier = uniqueIdentifier;
        }
        public uint UniqueIdentifier
        {
            get; 
            set;
        }
    }
}
