/*
 * Event data carrying one OperationMode, set in the constructor and exposed read-only.
 */
using System;

namespace Lornevia.ViewManagement.ProcessProxy
{
    public class OperationEventArgs : EventArgs
    {
        private OperationMode _operationMode;

        public OperationEventArgs(OperationMode operation)
        {
            _operationMode = operation;
        }
        public OperationMode OperationMode
        {
            get { return _operationMode; }
        }
    }
}
