using System;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.DwgUtils;

namespace Autodesk.Factory.Common.Dwg.Extensions
{
    /// <summary>Facts about the factory drawing kept in it (dictionary FACT_DRAWING of the named objects dictionary).</summary>
    public static class DatabaseExtensions
    {
        const string DictionaryName = "FACT_DRAWING";

        /// <summary>Gives the drawing a new project identity: a project id and when it was made.</summary>
        public static void InitializeProjectInfo(this Database database)
        {
            DrawingData.Write(database, DictionaryName, "ProjectId", Guid.NewGuid().ToString());
            DrawingData.Write(database, DictionaryName, "ProjectCreated", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
        }

        /// <summary>Records whether asset chains were built in the drawing (within the given transaction when there is one).</summary>
        public static void SetHasAssetChain(this Database database, bool hasAssetChain, Transaction transaction = null) =>
            DrawingData.Write(database, DictionaryName, "HasAssetChain", hasAssetChain.ToString(CultureInfo.InvariantCulture));
    }
}
