using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
    /// <summary>
    /// Look-ups in a drawing's symbol tables.
    /// </summary>
    public static class SymbolTableUtils
    {
        /// <summary>
        /// Whether the drawing defines the linetype.
        /// </summary>
        public static bool HasLineType(Database database, string lineTypeName)
        {
            using (var transaction = database.TransactionManager.StartTransaction())
            {
                var table = (LinetypeTable)transaction.GetObject(database.LinetypeTableId, OpenMode.ForRead);
                return table.Has(lineTypeName);
            }
        }
    }
}
