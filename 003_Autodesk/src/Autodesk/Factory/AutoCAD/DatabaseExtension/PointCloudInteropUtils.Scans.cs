using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Factory.AutoCAD.DatabaseExtension
{
    /// <summary>What the point cloud entities and their definitions hold: scans, their origins, whether a cloud is loaded.</summary>
    public partial class PointCloudInteropUtils
    {
        /// <summary>A cloud is loaded when the file its definition reads is there.</summary>
        public static bool IsPointCloudLoaded(PointCloudEx pcEntity) => File.Exists(pcEntity.ActiveFileName);

        /// <summary>The origin of the scan with this id, in the cloud's own coordinates.</summary>
        public static Point3d GetScanOrigin(PointCloudEx pcEntity, string scanGuid)
        {
            using (var tr = pcEntity.Database.TransactionManager.StartTransaction())
            {
                var definition = (PointCloudDefEx)tr.GetObject(pcEntity.PointCloudDefExId, OpenMode.ForRead);
                var scan = definition.Scans.FirstOrDefault(s => s.Guid == scanGuid);
                if (scan.Guid == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.KeyNotFound);
                return scan.Origin;
            }
        }

        /// <summary>Whether any block of the drawing holds a point cloud.</summary>
        public static bool hasPointCloudData(Database database)
        {
            using (var tr = database.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(database.BlockTableId, OpenMode.ForRead);
                return blocks.Cast<ObjectId>().Any(block => ((BlockTableRecord)tr.GetObject(block, OpenMode.ForRead))
                    .Cast<ObjectId>().Any(id => tr.GetObject(id, OpenMode.ForRead) is PointCloudEx));
            }
        }
    }
}
