using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.DwgUtils;

namespace Autodesk.Factory.Common.Dwg
{
    /// <summary>Factors that turn a length in a fixed unit into the drawing's units, and the drawing's objects found by handle.</summary>
    public static class DatabaseUtilities
    {
        public static double GetFeetToInsunitsConversionFactor(Database database) =>
            UnitsConverter.GetConversionFactor(UnitsValue.Feet, database.GetInsunits());

        public static double GetCMToInsunitsConversionFactor(Database database) =>
            UnitsConverter.GetConversionFactor(UnitsValue.Centimeters, database.GetInsunits());

        /// <summary>The factor that turns a length in the drawing's units into centimeters, the unit lengths are kept in.</summary>
        public static double GetUnitsConversionFactor(Database database) =>
            UnitsConverter.GetConversionFactor(database.GetInsunits(), UnitsValue.Centimeters);

        /// <summary>The drawing's ids of the objects of the handles.</summary>
        public static List<ObjectId> Convert(this Database database, IEnumerable<long> handles) =>
            handles.Select(handle => database.GetObjectId(false, new Handle(handle), 0)).ToList();

        /// <summary>The database of a drawing, document, object or object id; null for anything else.</summary>
        public static Database GetDatabase(object nativeObject)
        {
            switch (nativeObject)
            {
                case Database database: return database;
                case Document document: return document.Database;
                case DBObject dbObject: return dbObject.Database;
                case ObjectId id: return id.Database;
                default: return null;
            }
        }
    }
}
