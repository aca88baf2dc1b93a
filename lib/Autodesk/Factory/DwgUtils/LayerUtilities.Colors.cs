/*
 * Reads the current layer's record in a transaction that is never committed, since nothing
 * changes, and returns its colour as an EntityColor built from the red, green and blue parts.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.DwgUtils
{
    public static partial class LayerUtilities
    {
        /// <summary>The colour of the drawing's current layer.</summary>
        public static EntityColor GetCurrentLayerColor(Database database)
        {
            using (var tr = database.TransactionManager.StartTransaction())
            {
                var color = ((LayerTableRecord)tr.GetObject(database.Clayer, OpenMode.ForRead)).Color;
                return new EntityColor(color.Red, color.Green, color.Blue);
            }
        }
    }
}
