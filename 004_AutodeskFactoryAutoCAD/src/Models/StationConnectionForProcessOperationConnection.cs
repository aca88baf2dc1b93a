/*
 * Lets a process operation connection list the station connections it uses. It keeps only the
 * owning connection and fetches a fresh id array from native code, through that connection's
 * GetReadEnabledImpObj, on every StationConnections read.
 */
using Autodesk.Factory.AutoCAD.DatabaseServices;
using System;

namespace Autodesk.Factory.AutoCAD.Models
{
    public class StationConnectionForProcessOperationConnection
    {
        private global::Autodesk.Factory.AutoCAD.Models.ProcessOperationConnection m_processOperationConnection;
        /// <summary>
        /// A null owner is rejected here, so later reads never start from null.
        /// </summary>
        public StationConnectionForProcessOperationConnection(ProcessOperationConnection processOperationConnection)
        {
            if (processOperationConnection == null)
            {
                throw new global::System.ArgumentNullException("processOperationConnection");
            }
            this.m_processOperationConnection = processOperationConnection;
        }
        public unsafe ObjectId<global::Autodesk.Factory.AutoCAD.Models.ProcessStationConnection>[] StationConnections
        {
            get
            {
                var ptr = this.m_processOperationConnection.GetReadEnabledImpObj();
                return ObjectIdCollection.AsArray<global::Autodesk.Factory.AutoCAD.Models.ProcessStationConnection>(General.GetOperationConnectionStationConnections(ptr), (AcDbObject*)ptr);
            }
        }
    }
}
