using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.DwgUtils;

namespace Autodesk.Factory.Common.Dwg
{
    /// <summary>Factors that turn a length in a fixed unit into the drawing's units.</summary>
    public static class DatabaseUtilities
    {
        public static double GetFeetToInsunitsConversionFactor(Database database) =>
            UnitsConverter.GetConversionFactor(UnitsValue.Feet, database.GetInsunits());

        public static double GetCMToInsunitsConversionFactor(Database database) =>
            UnitsConverter.GetConversionFactor(UnitsValue.Centimeters, database.GetInsunits());
    }
}
