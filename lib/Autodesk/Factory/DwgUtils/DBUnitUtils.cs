using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Utilities;

namespace Autodesk.Factory.DwgUtils
{
    /// <summary>The units of a drawing, read from its INSUNITS and AUNITS; a drawing without units counts as one in inches.</summary>
    public static class DBUnitUtils
    {
        public static UnitsValue GetInsunits(this Database database) =>
            database.Insunits == UnitsValue.Undefined ? UnitsValue.Inches : database.Insunits;

        public static UnitType GetUnitType(this Database database)
        {
            switch (database.GetInsunits())
            {
                case UnitsValue.Inches: case UnitsValue.Feet: case UnitsValue.Miles:
                case UnitsValue.MicroInches: case UnitsValue.Mils: case UnitsValue.Yards:
                    return UnitType.USCS;
                default:
                    return UnitType.SI;
            }
        }

        /// <summary>The length unit nearest to the drawing's; units without one of their own count in meters or inches by system.</summary>
        public static LengthUnit GetLengthUnitType(this Database database)
        {
            switch (database.GetInsunits())
            {
                case UnitsValue.Inches: return LengthUnit.Inch;
                case UnitsValue.Feet: return LengthUnit.Foot;
                case UnitsValue.Yards: return LengthUnit.Yard;
                case UnitsValue.Miles: return LengthUnit.Mile;
                case UnitsValue.Millimeters: return LengthUnit.Millimeter;
                case UnitsValue.Centimeters: return LengthUnit.Centimeter;
                case UnitsValue.Decimeters: return LengthUnit.Decimeter;
                case UnitsValue.Kilometers: return LengthUnit.Kilometer;
                case UnitsValue.Microns: return LengthUnit.Micron;
                default: return database.GetUnitType() == UnitType.USCS ? LengthUnit.Inch : LengthUnit.Meter;
            }
        }

        /// <summary>The short name of the drawing's length unit.</summary>
        public static string GetInsUnitShort(this Database database) => database.GetLengthUnitType().ToDisplayStringInShort();

        public static AngularityUnit GetAngularityUnitType(this Database database) => (AngularityUnit)database.Aunits;
    }
}
