// Stand-in for the host's POINTCLOUDATTACH command (the add-in's ribbon button hands its name on to the host): asks for
// the point-cloud project file and the insertion point, and attaches the cloud to the current space.
using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace CadHost
{
    static class PointCloudAttach
    {
        /// <summary>The project's definition is filed in the named objects dictionary under the project's name, and the
        /// cloud placed at the point; a missing file or a cancelled point attaches nothing.</summary>
        internal static void Run()
        {
            var file = CommandLine.Prompt("Point cloud file: ");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                Console.WriteLine("Point cloud file not found.");
                return;
            }
            var doc = Application.DocumentManager.MdiActiveDocument;
            var point = doc.Editor.GetPoint(new PromptPointOptions("Insertion point: "));
            if (point.Status != PromptStatus.OK) return;
            var db = doc.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var definition = new PointCloudDefEx { SourceFileName = file };
                var id = ((DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite)).SetAt(Path.GetFileNameWithoutExtension(file), definition);
                tr.AddNewlyCreatedDBObject(definition, true);
                var cloud = new PointCloudEx { PointCloudDefExId = id, Ecs = Matrix3d.Displacement(point.Value - Point3d.Origin) };
                ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(cloud);
                tr.AddNewlyCreatedDBObject(cloud, true);
                tr.Commit();
            }
        }
    }
}
