/*
 * Static helpers that build a part's routing one step at a time. CreateOperation and
 * CreateOperationConnection link a new operation from the previous one, give it the current
 * resource and the part, and have the connection line manager draw the link. CreateExplicitPath
 * and PickExistingExplicitPath work on the connection that already leaves the operation they are
 * given, so that connection must exist first. CreateExplicitPath grows a polyline path one picked
 * point at a time, and PickExistingExplicitPath assigns a path the user picks. After each change
 * the connection, read back through its start operation's NextOperation, is handed to the line
 * manager again.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Runtime.Requests;
using Autodesk.Factory.Models;
using Operation = Autodesk.Factory.AutoCAD.Models.Operation;
using OperationConnection = Autodesk.Factory.AutoCAD.Models.OperationConnection;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    public static class CreatePartPathUtility
    {
        /// <summary>
        /// Builds the connection and its end operation through CreateOperationConnection, then has
        /// the line manager draw the connection read through the start operation's NextOperation.
        /// Returns the end operation, which becomes the caller's new current operation.
        /// </summary>
        internal static OperationInstance CreateOperation(FactoryDocument factoryDoc, OperationInstance previousOperation,
            string newOperationDisplayName, ResourceInstance currentResource, ConnectionLineManager connectionManager,
            ProductInstance part)
        {
            var conn = CreateOperationConnection(previousOperation, newOperationDisplayName, currentResource, part);
            var startOp = conn.StartOperation;
            connectionManager.ConnectOperations(startOp.Use(op => op.NextOperation), 0.0);
            return conn.EndOperationInstance;
        }

        /// <summary>
        /// Switches the connection leaving previousOperation to explicit-path mode and loops. Each
        /// pass makes sure a polyline exists, asks PickPathPoint for a point, inserts it and
        /// redraws the connection.
        /// </summary>
        internal static void CreateExplicitPath(FactoryDocument factoryDoc, OperationInstance previousOperation, 
            ResourceInstance currentResource, ConnectionLineManager connectionManager,
            Func<FactoryDocument, ObjectId<Polyline>, Point3d?> PickPathPoint)
        {
            var conn = previousOperation.NextOperation;
            conn.ConnectionPathMode = ConnectionPathMode.ExplicitPath;
            Point3d startPt, endPt;
            conn.GetConnectionStartEndPoints(out startPt, out endPt);
            while (true)
            {
                var path = conn.ExplicitPath;
                // The polyline is created only when the connection has none yet; otherwise the
                // existing path is extended.
                if (path.IsNull)
                {
                    path = ExplicitPathUtil.CreateExplicitPathLine(factoryDoc.NativeDatabase, conn);
                }
                var ptNullable = PickPathPoint(factoryDoc, path);
                // A null point ends picking, and the points already appended stay in the path.
                if (ptNullable == null)
                {
                    break;
                }
                AppendExplicitPathPoint(factoryDoc, conn, (Point3d)ptNullable);
                var startOp = conn.StartOperation;
                connectionManager.UpdateOperation(startOp.Use(op => op.NextOperation));
            }
            // Constraints are added once, after picking ends; AddConnectionConstraint skips a null
            // or erased path.
            CreatePartPathUtility.AddConnectionConstraint(conn);
        }

        /// <summary>
        /// Only when the prompt returns OK with a non-null path is that path set on
        /// previousOperation, the connection redrawn and, if optimization is active, the analysis
        /// rerun. Any other result leaves the model untouched.
        /// </summary>
        internal static void PickExistingExplicitPath(FactoryDocument factoryDoc, OperationInstance previousOperation,
            ResourceInstance currentResource, ConnectionLineManager connectionManager, PickExistingPathHandler PickExistingPath,
            IList<ObjectId<Operation>> pickFrom)
        {
            var conn = previousOperation.NextOperation;
            PromptEntityResult entityResult;
            var existedPath = PickExistingPath(factoryDoc.NativeDocument.Editor, pickFrom, out entityResult);
            if (entityResult.Status == PromptStatus.OK && !existedPath.IsNull)
            {
                ExplicitPathUtil.SetOperationExplicitPath(previousOperation.ObjectId, existedPath);
                var startOp = conn.StartOperation;
                connectionManager.UpdateOperation(startOp.Use(op => op.NextOperation));
                var database = factoryDoc.Database;
                if (database.IsOptimizationActive)
                    database.AnalysisEngine.Analyze();
            }
        }

        /// <summary>
        /// Connects previousOperation to a new operation named newOperationDisplayName, then
        /// assigns the resource and the part to the end operation. A null resource or part is
        /// skipped.
        /// </summary>
        internal static OperationConnection CreateOperationConnection(OperationInstance previousOperation, 
            string newOperationDisplayName, ResourceInstance currentResource, ProductInstance part
            )
        {
            var conn = previousOperation.ConnectTo(newOperationDisplayName, false);
            AssignResourceAndPart(conn.EndOperationInstance, currentResource, part);
            return conn;
        }

        /// <summary>
        /// index goes in as the caller's counter and comes back updated, so the caller can store it
        /// and continue numbering from there on the next call.
        /// </summary>
        internal static string GetUniqueDisplayName(ModelsContainer modelsContainer, string defaultName, ref int index)
        {
            return PropertyNaming.GetUniqueDisplayName(modelsContainer.OperationInstanceList, defaultName, ref index);
        }

        public static ModelsContainer GetModelsContainer(FactoryDocument factoryDoc)
        {
            return factoryDoc.ResourceService.FactoryModel.ModelsContainer;
        }

        /// <summary>
        /// Inserts the point before the polyline's last vertex, so the path keeps its final vertex
        /// and picked points stay in pick order. Example: A,B plus P gives A,P,B; then Q gives
        /// A,P,Q,B. The polyline needs at least one vertex. Z is dropped, and bulge and widths are
        /// 0. The edit runs in its own transaction and is committed at once.
        /// </summary>
        public static void AppendExplicitPathPoint(FactoryDocument factoryDoc, OperationConnection operationConnection, Point3d newPathPoint)
        {
            using (var trans = operationConnection.ObjectId.Database.TransactionManager.StartTransaction())
            {
                var path = operationConnection.ExplicitPath;
                var explicitPath = (Polyline)trans.GetObject(path.Id, OpenMode.ForWrite);
                explicitPath.AddVertexAt(explicitPath.NumberOfVertices - 1,
                    new Point2d(newPathPoint.X, newPathPoint.Y), 0.0, 0.0, 0.0);
                trans.Commit();
            }
        }

        public static void AddConnectionConstraint(OperationConnection operationConnection)
        {
            var explicitPath = operationConnection.ExplicitPath;
            if (!explicitPath.IsNull && !explicitPath.IsErased)
            {
                ExplicitPathUtil.AddResourcePathConstraints(operationConnection.ObjectId, explicitPath);
            }
        }
        
        /// <summary>
        /// The part is added to both the inputs and the outputs. A null primaryResource leaves the
        /// current primary resource unchanged.
        /// </summary>
        public static void AssignResourceAndPart(OperationInstance operationInstance, ResourceInstance primaryResource, ProductInstance part)
        {
            if (part != null)
            {
                operationInstance.AddInputPart(part);
                operationInstance.AddOutputPart(part);
            }
            if (primaryResource != null)
            {
                operationInstance.PrimaryResourceInstance = primaryResource;
            }
        }
    }
}
