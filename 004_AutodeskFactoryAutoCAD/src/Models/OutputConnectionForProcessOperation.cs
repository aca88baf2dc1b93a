/*
 * Gives one ProcessOperation a read-only view of its output connections. It stores only the
 * operation and re-reads the native list through the operation's GetReadEnabledImpObj on every
 * Items access.
 */
using Autodesk.Factory.AutoCAD.DatabaseServices;
using System;

namespace Autodesk.Factory.AutoCAD.Models
{
    public class OutputConnectionForProcessOperation
    {
        private global::Autodesk.Factory.AutoCAD.Models.ProcessOperation m_processOperation;
        /// <summary>
        /// A null operation is rejected here, so Items never starts from null.
        /// </summary>
        public OutputConnectionForProcessOperation(ProcessOperation processOperation)
        {
            if (processOperation == null)
            {
                throw new global::System.ArgumentNullException("processOperation");
            }
            this.m_processOperation = processOperation;
        }
        public unsafe ObjectId<global::Autodesk.Factory.AutoCAD.Models.ProcessOperationConnection>[] Items
        {
            get
            {
                var ptr = this.m_processOperation.GetReadEnabledImpObj();
                return ObjectIdCollection.AsArray<global::Autodesk.Factory.AutoCAD.Models.ProcessOperationConnection>(General.GetProcessOperationOutputConnections(ptr), (AcDbObject*)ptr);
            }
        }
    }
}
