using System;
using System.Globalization;

namespace Autodesk.Factory.Core.Utilities
{
    /// <summary>Length units; the plural names are the same units as the singular ones.</summary>
    public enum LengthUnit
    {
        Inch, Foot, Yard, Mile, Millimeter, Centimeter, Decimeter, Meter, Kilometer, Micron,
        Inches = Inch, Feet = Foot, Centimeters = Centimeter
    }

    /// <summary>Per-time units of a rate; a production rate in units per day (in plain units: unit) is the per-day unit.</summary>
    public enum CostRateUnit { Unknown, PerSecond, PerMinute, PerHour, PerDay, UnitsPerDay = PerDay, unit = UnitsPerDay }

    public enum EnergyConsumptionRateUnit { Watt, Kilowatt }

    /// <summary>A cost per time: models keep it per hour, and Unit is the one it is shown in.</summary>
    public sealed class CostRate
    {
        public static CostRateUnit InternalUnit => CostRateUnit.PerHour;

        public CostRateUnit Unit { get; set; } = CostRateUnit.PerHour;

        public double Value { get; set; }
    }

    /// <summary>Energy used per time (a power): models keep it in kilowatts, and Unit is the one it is shown in.</summary>
    public sealed class EnergyConsumptionRate
    {
        public static EnergyConsumptionRateUnit InternalUnit => EnergyConsumptionRateUnit.Kilowatt;

        public EnergyConsumptionRateUnit Unit { get; set; } = EnergyConsumptionRateUnit.Kilowatt;

        public double Value { get; set; }
    }

    /// <summary>Converts property values between units.</summary>
    public static partial class PropertyUnitConverter
    {
        static readonly double[] s_meters = { 0.0254, 0.3048, 0.9144, 1609.344, 0.001, 0.01, 0.1, 1, 1000, 1e-6 };

        public static double Convert(double value, LengthUnit from, LengthUnit to) => value * s_meters[(int)from] / s_meters[(int)to];

        /// <summary>A day has hoursPerDay working hours, so a per-hour rate times hoursPerDay is the per-day rate.</summary>
        public static double Convert(double value, CostRateUnit from, CostRateUnit to, double hoursPerDay) =>
            value / Hours(from, hoursPerDay) * Hours(to, hoursPerDay);

        public static double Convert(double value, EnergyConsumptionRateUnit from, EnergyConsumptionRateUnit to) =>
            value * Watts(from) / Watts(to);

        static double Hours(CostRateUnit unit, double hoursPerDay)
        {
            switch (unit)
            {
                case CostRateUnit.PerSecond: return 1 / 3600.0;
                case CostRateUnit.PerMinute: return 1 / 60.0;
                case CostRateUnit.PerHour: return 1;
                case CostRateUnit.PerDay: return hoursPerDay;
                default: throw new ArgumentOutOfRangeException(nameof(unit));
            }
        }

        static double Watts(EnergyConsumptionRateUnit unit) => unit == EnergyConsumptionRateUnit.Kilowatt ? 1000 : 1;
    }

    /// <summary>The text units are shown with.</summary>
    public static partial class FactoryUnits
    {
        static readonly string[] s_lengthShort = { "in", "ft", "yd", "mi", "mm", "cm", "dm", "m", "km", "µm" };

        public static string ToDisplayStringInShort(this LengthUnit unit) => s_lengthShort[(int)unit];

        public static string ToDisplayString(this CostRateUnit unit)
        {
            var currency = NumberFormatInfo.CurrentInfo.CurrencySymbol;
            switch (unit)
            {
                case CostRateUnit.PerSecond: return currency + "/s";
                case CostRateUnit.PerMinute: return currency + "/min";
                case CostRateUnit.PerHour: return currency + "/hr";
                case CostRateUnit.PerDay: return currency + "/day";
                default: return string.Empty;
            }
        }

        public static string ToDisplayString(this EnergyConsumptionRateUnit unit) => unit == EnergyConsumptionRateUnit.Kilowatt ? "kW" : "W";
    }
}
