// Stand-in for the host's drawing units: the INSUNITS/AUNITS values of a database and the converter between length units.
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum UnitsValue
    {
        Undefined, Inches, Feet, Miles, Millimeters, Centimeters, Meters, Kilometers, MicroInches, Mils, Yards,
        Angstroms, Nanometers, Microns, Decimeters, Dekameters, Hectometers, Gigameters, Astronomical, LightYears, Parsecs
    }

    public sealed partial class Database
    {
        /// <summary>INSUNITS: the unit a drawing's lengths are in (inches in a new drawing).</summary>
        public UnitsValue Insunits { get; set; } = UnitsValue.Inches;

        /// <summary>AUNITS: how angles are shown (0 degrees, 1 deg/min/sec, 2 grads, 3 radians, 4 surveyor).</summary>
        public int Aunits { get; set; }
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public static class UnitsConverter
    {
        static readonly double[] s_meters =
        {
            1, 0.0254, 0.3048, 1609.344, 0.001, 0.01, 1, 1000, 0.0254e-6, 0.0254e-3, 0.9144,
            1e-10, 1e-9, 1e-6, 0.1, 10, 100, 1e9, 1.495978707e11, 9.4607304725808e15, 3.0856775814913673e16
        };

        /// <summary>The factor that turns a length in one unit into the other; 1 when either is undefined.</summary>
        public static double GetConversionFactor(UnitsValue from, UnitsValue to) =>
            from == UnitsValue.Undefined || to == UnitsValue.Undefined ? 1.0 : s_meters[(int)from] / s_meters[(int)to];
    }
}
