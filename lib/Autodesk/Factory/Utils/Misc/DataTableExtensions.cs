using System;
using System.Data;

namespace Autodesk.Factory.Utils.Misc
{
    public static class DataTableExtensions
    {
        /// <summary>Adds a column of the name and type to the table.</summary>
        public static DataColumn AddColumn(this DataTable table, string columnName, Type type) => table.Columns.Add(columnName, type);
    }
}
