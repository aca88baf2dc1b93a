/*
 * Keeps transient lines between resource base points for operation connections, indexed three
 * ways: by start-point handle, by end-point handle and by path info. ConnectOperations reuses a
 * line already drawn for the same path or its reverse, marking the reverse case bidirectional.
 * Otherwise it creates one through Connect, which resolves both base-point handles with
 * VerifyOperation before indexing. UpdatePosition redraws the lines touching a moved point handle.
 * ClearTransients empties the base transients and all three indexes together. When the database's
 * optimization is active, a line's intensity is taken from the analysis engine.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    /// <summary> 
    /// Class that manages the nodegraph visualization ensuring that connection points are in sync with resources. 
    /// </summary> 
    public sealed class ConnectionLineManager : TransientIntensityManager
    {
        #region Private members

        /// <summary>
        /// Keyed by the base-point handle of the destination operation's primary resource, and one
        /// handle can end several lines.
        /// </summary>
        readonly IDictionary<long, ICollection<ConnectionLineTransient>> m_endPoints = new Dictionary<long, ICollection<ConnectionLineTransient>>();
        /// <summary>
        /// Keyed by the base-point handle of the source operation's primary resource.
        /// </summary>
        readonly IDictionary<long, ICollection<ConnectionLineTransient>> m_startPoints = new Dictionary<long, ICollection<ConnectionLineTransient>>();
        /// <summary>
        /// Keys are always built with reversed set to false, and lookups also try the reversed form
        /// so that opposite directions share one line.
        /// </summary>
        readonly IDictionary<ConnectionPathInfo, ConnectionLineTransient> m_resourceConnections = new Dictionary<ConnectionPathInfo, ConnectionLineTransient>();
        #endregion

        public ConnectionLineManager(FactoryDocument doc) : base(doc)
        {
        }

        /// <summary>
        /// Redraws every line starting or ending at the given handle in the manager's viewports,
        /// and a handle in neither index does nothing.
        /// </summary>
        public void UpdatePosition(long dbPointHandle)
        {
            IntegerCollection iViewports = this.Viewports;

            if (m_endPoints.ContainsKey(dbPointHandle))
            {
                foreach (Transient connection in m_endPoints[dbPointHandle])
                {
                    TransientManager.CurrentTransientManager.UpdateTransient(connection, iViewports);
                }
            }

            if (m_startPoints.ContainsKey(dbPointHandle))
            {
                foreach (Transient connection in m_startPoints[dbPointHandle])
                {
                    TransientManager.CurrentTransientManager.UpdateTransient(connection, iViewports);
                }
            }
        }

        public override void ClearTransients()
        {
            // The indexes are cleared along with the base transients, so later lookups cannot find
            // lines removed here.
            base.ClearTransients();

            m_endPoints.Clear();
            m_startPoints.Clear();
            m_resourceConnections.Clear();
        }

        /// <summary>
        /// The intensity argument only seeds a newly created line, and it is overwritten when
        /// optimization is active.
        /// </summary>
        public void ConnectOperations(OperationConnection operationConnection, double intensity = 0.0)
        {
            ConnectionLineTransient connectionLine = null;

            var connectionInfo = new ConnectionPathInfo(operationConnection, false);
            var inverseConnectionInfo = new ConnectionPathInfo(operationConnection, true);
            var database = this.FactoryDocument.Database;
            
            if (m_resourceConnections.ContainsKey(connectionInfo))
            {
                connectionLine = m_resourceConnections[connectionInfo];
                connectionLine.AddConnection(operationConnection);
                if(database.IsOptimizationActive)
                {
                    connectionLine.Intensity = database.AnalysisEngine.ConnectionIntensity(operationConnection.OwnerOperation, false);
                }
            }
            else
            {
                // Example: if a line was drawn for A to B and B to A is added, it is found here.
                // It then carries both connections, is flagged Bidirectional and is redrawn at
                // once.
                if (m_resourceConnections.ContainsKey(inverseConnectionInfo))
                {
                    connectionLine = m_resourceConnections[inverseConnectionInfo];
                    connectionLine.AddConnection(operationConnection);
                    connectionLine.Bidirectional = true;
                    if (database.IsOptimizationActive)
                    {
                        connectionLine.Intensity = database.AnalysisEngine.ConnectionIntensity(operationConnection.OwnerOperation, false);
                    }

                    TransientManager.CurrentTransientManager.UpdateTransient(connectionLine, this.Viewports);
                }
            }
            
            // Reached when neither path form is indexed. If Connect returns null, nothing is drawn
            // or indexed.
            if (connectionLine == null)
            {
                connectionLine = Connect(operationConnection.OwnerOperation, false, intensity);
                if (connectionLine != null)
                {
                    connectionLine.AddConnection(operationConnection);
                    m_resourceConnections.Add(connectionInfo, connectionLine);
                    if (database.IsOptimizationActive)
                    {
                        connectionLine.Intensity = database.AnalysisEngine.ConnectionIntensity(operationConnection.OwnerOperation, false);
                    }
                }
            }
        }

        /// <summary>
        /// For each start handle, redraws only the first line whose LeadingOperation is the
        /// connection's owner. The break skips any later match under the same handle.
        /// </summary>
        public void UpdateOperation(OperationConnection operationConnection)
        {
            ObjectId<Operation> operationId = operationConnection.OwnerOperation;
            foreach (var transientCollection in m_startPoints)
            {
                foreach (var transient in transientCollection.Value)
                {
                    if (transient.LeadingOperation == operationId)
                    {
                        UpdateTransient(transient);
                        break;
                    }
                }
            }
        }

        ConnectionLineTransient Connect(ObjectId<Operation> operationId, bool reversed, double intensity)
        {
            long sourceHandle = 0;
            long destinationHandle = 0;

            // Both handles stay 0 unless verification succeeds, and then no line is created.
            if (!VerifyOperation(operationId, ref sourceHandle, ref destinationHandle)) { return null; }

            var transient = new ConnectionLineTransient(operationId, intensity);
            // The line takes the current layer's color and is registered with the base before it
            // is indexed under both handles.
            transient.Color = Autodesk.Factory.DwgUtils.LayerUtilities.GetCurrentLayerColor(this.Document.Database);
            AddTransient(transient);

            //index transients by start point handle
            ICollection<ConnectionLineTransient> startPointTransients;
            if (!m_startPoints.TryGetValue(sourceHandle, out startPointTransients))
            {
                startPointTransients = new List<ConnectionLineTransient>();
                m_startPoints[sourceHandle] = startPointTransients;
            }
            startPointTransients.Add(transient);

            //index transients by end point handle
            ICollection<ConnectionLineTransient> endPointTransients;
            if (!m_endPoints.TryGetValue(destinationHandle, out endPointTransients))
            {
                endPointTransients = new List<ConnectionLineTransient>();
                m_endPoints[destinationHandle] = endPointTransients;
            }
            endPointTransients.Add(transient);

            return transient;
        }

        /// <summary>
        /// Resolves the base-point handles of the operation's primary resource and of the next
        /// operation's primary resource through the ref parameters. It fails when the operation,
        /// the next operation or the destination resource is null or erased.
        /// </summary>
        bool VerifyOperation(ObjectId<Operation> operationId, ref long sourceHandle, ref long destinationHandle)
        {
            ObjectId<Operation> sourceOperationId = operationId;
            if (sourceOperationId.IsNull || sourceOperationId.IsErased) return false;

            var sourceResourceId = sourceOperationId.Use(r => r.PrimaryResource);

            ObjectId<Operation> destinationOperationId = sourceOperationId.Use(op => op.NextOperation).NextOperation;
            if (destinationOperationId.IsNull || destinationOperationId.IsErased) return false;

            var destinationResourceId = destinationOperationId.Use(r => r.PrimaryResource);
            if (destinationResourceId.IsNull || destinationResourceId.IsErased) return false;

            sourceHandle = ResourceService.GetBasePointHandle(sourceResourceId);
            destinationHandle = ResourceService.GetBasePointHandle(destinationResourceId);
            // A zero handle is treated as having no base point, so either endpoint missing rejects
            // the connection.
            return sourceHandle != 0 && destinationHandle != 0;
        }
    }
}
