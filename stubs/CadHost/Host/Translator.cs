// Stand-in for the host's file translator program (the build copies CadHost.exe as AcTranslators.exe):
// "-i MODEL -o DRAWING" turns a model file of another program into a drawing of the host stand-in's own format, holding
// a block named after the model, placed once in model space (the stand-in reads no model format: the block is empty).
using System;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace CadHost
{
    public static class Translator
    {
        internal static bool IsTranslator(string[] args) => args.Length == 4 && args[0] == "-i" && args[2] == "-o";

        internal static int Run(string[] args)
        {
            if (!File.Exists(args[1]))
            {
                Console.Error.WriteLine("Model file not found: " + args[1]);
                return 1;
            }
            ToDrawing(args[1], args[3]);
            return 0;
        }

        /// <summary>Writes the drawing of the model file.</summary>
        public static void ToDrawing(string modelPath, string drawingPath)
        {
            using (var database = new Database(true, true))
            {
                using (var transaction = database.TransactionManager.StartTransaction())
                {
                    var blockTable = (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForWrite);
                    var block = new BlockTableRecord { Name = Path.GetFileNameWithoutExtension(modelPath) };
                    blockTable.Add(block);
                    transaction.AddNewlyCreatedDBObject(block, true);
                    var modelSpace = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    var reference = new BlockReference(Point3d.Origin, block.ObjectId);
                    modelSpace.AppendEntity(reference);
                    transaction.AddNewlyCreatedDBObject(reference, true);
                    transaction.Commit();
                }
                database.SaveAs(drawingPath, DwgVersion.Current);
            }
        }
    }
}
