using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Models;
using ConnectionMode = Autodesk.Factory.AutoCAD.Models.ConnectionMode;

namespace Autodesk.Factory.AutoCAD.Runtime.Requests
{
    /// <summary>
    /// Redefines the path from an operation to its next operation: direct, or along a new explicit
    /// path through the given points.
    /// </summary>
    public sealed class RedefinePartPathRequest
    {
        private readonly OperationInstance Operation;
        private readonly ConnectionMode Mode;
        private readonly IList<Point3d> PathPoints;

        /// <summary>
        /// The points are used in Path mode only, in their order, between the operation's station
        /// and the next operation's station.
        /// </summary>
        public RedefinePartPathRequest(OperationInstance operation, ConnectionMode mode, IList<Point3d> pathPoints)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }
            if (pathPoints == null)
            {
                throw new ArgumentNullException("pathPoints");
            }
            Operation = operation;
            Mode = mode;
            PathPoints = pathPoints;
        }

        public void Execute(FactoryDocument factoryDoc)
        {
            if (factoryDoc == null)
            {
                throw new ArgumentNullException("factoryDoc");
            }
            using (var transaction = factoryDoc.Database.NativeDatabase.TransactionManager.StartTransaction())
            {
                // The earlier path goes first in both modes; it is erased only when no other
                // operation goes along it.
                var modelsContainer = CreatePartPathUtility.GetModelsContainer(factoryDoc);
                OperationUtils.ConvertToDirectPath(modelsContainer, Operation.ObjectId, true);

                if (Mode == ConnectionMode.Path)
                {
                    // A new polyline from station to station, then each point inserted before its
                    // end, so the points keep their order.
                    ExplicitPathUtil.CreateExplicitPathLine(factoryDoc.NativeDatabase, Operation.NextOperation);
                    var conn = Operation.NextOperation;
                    foreach (var pathPoint in PathPoints)
                    {
                        CreatePartPathUtility.AppendExplicitPathPoint(factoryDoc, conn, pathPoint);
                    }
                    CreatePartPathUtility.AddConnectionConstraint(conn);
                }

                // Analysis is re-run only while optimization is active.
                var database = factoryDoc.Database;
                if (database.IsOptimizationActive)
                    database.AnalysisEngine.Analyze();

                transaction.Commit();
            }
        }
    }
}
