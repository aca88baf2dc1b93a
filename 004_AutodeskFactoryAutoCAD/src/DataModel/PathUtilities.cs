using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.Core.Utilities
{
    /// <summary>The polylines that parts travel along between two stations (marked with FACT_EXPLICIT_PATH extended data).</summary>
    public static class ExplicitPathUtil
    {
        public const string ApplicationName = "FACT_EXPLICIT_PATH";

        /// <summary>A polyline in model space from the link's start station to its end station, made the link's explicit path.</summary>
        public static ObjectId<Polyline> CreateExplicitPathLine(Database database, OperationConnection connection)
        {
            connection.GetConnectionStartEndPoints(out var start, out var end);
            var path = new Polyline();
            path.AddVertexAt(0, new Point2d(start.X, start.Y), 0, 0, 0);
            path.AddVertexAt(1, new Point2d(end.X, end.Y), 0, 0, 0);
            path.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, ApplicationName), new TypedValue((int)DxfCode.ExtendedDataInteger16, 1));
            ObjectId<Polyline> id;
            using (var tr = database.TransactionManager.StartTransaction())
            {
                id = new ObjectId<Polyline>(((BlockTableRecord)tr.GetObject(database.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(path));
                tr.AddNewlyCreatedDBObject(path, true);
                tr.Commit();
            }
            SetOperationExplicitPath(connection.OwnerOperation, id);
            return id;
        }

        public static bool IsExplicitPath(Polyline polyline) => polyline.GetXDataForApplication(ApplicationName) != null;

        /// <summary>The operation's link now goes along the path.</summary>
        public static void SetOperationExplicitPath(ObjectId<Operation> operationId, ObjectId<Polyline> path) =>
            operationId.UseForWrite(op =>
            {
                op.NextOperation.ExplicitPath = path;
                op.NextOperation.PathMode = ConnectionMode.ExplictIDCollection;
            });

        /// <summary>Puts the path's ends on the base points of the link's stations.</summary>
        public static void AddResourcePathConstraints(ObjectId<Operation> operationId, ObjectId<Polyline> path)
        {
            operationId.Use(op => op.NextOperation).GetConnectionStartEndPoints(out var start, out var end);
            path.ForWrite(pl =>
            {
                pl.SetPointAt(0, new Point2d(start.X, start.Y));
                pl.SetPointAt(pl.NumberOfVertices - 1, new Point2d(end.X, end.Y));
            });
        }
    }

    /// <summary>Finds operations by their links and paths.</summary>
    public static partial class OperationUtils
    {
        /// <summary>The operations whose link goes along the path.</summary>
        public static IEnumerable<ObjectId<Operation>> GetExplicitPathReferences(ModelsContainer modelsContainer, ObjectId<Polyline> path) =>
            modelsContainer.OperationInstanceList.Select(op => op.ObjectId)
                .Where(id => !id.IsErased && id.Use(op => op.NextOperation.ExplicitPath) == path).ToList();

        /// <summary>The operations linking the two stations (either way) along an explicit path.</summary>
        public static IList<ObjectId<Operation>> GetExplicitPathConnnectionhBetween2Stations(ModelsContainer modelsContainer,
            ObjectId<Resource> station1, ObjectId<Resource> station2)
        {
            var stations = new[] { station1, station2 };
            return modelsContainer.OperationInstanceList.Select(op => op.NextOperation).Where(link => link != null)
                .Where(link =>
                {
                    var path = link.ExplicitPath;
                    if (path.IsNull || path.IsErased) return false;
                    var from = link.StartOperation.Use(op => op.PrimaryResource);
                    var to = link.NextOperation.Use(op => op.PrimaryResource);
                    return from != to && stations.Contains(from) && stations.Contains(to);
                })
                .Select(link => link.OwnerOperation).ToList();
        }

        /// <summary>The operation's link goes straight again; its path is erased too when asked and nothing else goes along it.</summary>
        public static void ConvertToDirectPath(ModelsContainer modelsContainer, ObjectId<Operation> operationId, bool erasePath)
        {
            if (operationId.IsNull || operationId.IsErased) return;
            var path = operationId.Use(op => op.NextOperation.ExplicitPath);
            operationId.UseForWrite(op =>
            {
                op.NextOperation.ExplicitPath = ObjectId<Polyline>.Null;
                op.NextOperation.PathMode = ConnectionMode.Direct;
            });
            if (erasePath && !path.IsNull && !path.IsErased && !GetExplicitPathReferences(modelsContainer, path).Any())
                path.ForWrite(pl => pl.Erase());
        }

        /// <summary>Whether a job the analysis works on has an operation going along the path.</summary>
        public static bool IsExplicitPathinAnalyzeSelectedJobs(FactoryDatabase database, ModelsContainer modelsContainer, ObjectId<Polyline> path) =>
            database.AnalysisEngine.Jobs.Where(job => job.IsValid && !job.IsErased)
                .SelectMany(job => new OperationInstance(job).Operations)
                .Any(op => op.ObjectId.Use(o => o.NextOperation.ExplicitPath) == path);
    }
}
