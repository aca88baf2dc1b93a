using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Factory.Core.Utilities
{
    public enum TimeUnit { Seconds, Minutes, Hours, Days }

    public enum SpeedUnit { MetersPerSecond, MetersPerMinute, FeetPerSecond, FeetPerMinute }

    /// <summary>A duration: models keep it in minutes, and Unit is the one it is shown in.</summary>
    public sealed class Time
    {
        public static TimeUnit InternalUnit => TimeUnit.Minutes;

        public TimeUnit Unit { get; set; } = TimeUnit.Minutes;

        public double Value { get; set; }
    }

    /// <summary>A travel speed: models keep it in meters per minute, and Unit is the one it is shown in.</summary>
    public sealed class Speed
    {
        public static SpeedUnit InternalUnit => SpeedUnit.MetersPerMinute;

        public SpeedUnit Unit { get; set; } = SpeedUnit.MetersPerMinute;

        public double Value { get; set; }
    }

    public static partial class PropertyUnitConverter
    {
        /// <summary>A day has hoursPerDay working hours.</summary>
        public static double Convert(double value, TimeUnit from, TimeUnit to, double hoursPerDay) =>
            value * Minutes(from, hoursPerDay) / Minutes(to, hoursPerDay);

        public static double Convert(double value, SpeedUnit from, SpeedUnit to) => value * MetersPerMinute(from) / MetersPerMinute(to);

        /// <summary>The rate's value in the given unit.</summary>
        public static double Convert(CostRate rate, CostRateUnit to, double hoursPerDay) => Convert(rate.Value, rate.Unit, to, hoursPerDay);

        public static double Convert(Time time, TimeUnit to, double hoursPerDay) => Convert(time.Value, time.Unit, to, hoursPerDay);

        public static double Convert(Speed speed, SpeedUnit to) => Convert(speed.Value, speed.Unit, to);

        /// <summary>
        /// A number given as text (in the current culture, or else the invariant one), converted between two units given
        /// as the texts they are shown with; units of no kind known here leave the number as it is.
        /// </summary>
        public static double Convert(string value, string from, string to, double hoursPerDay, bool currentCulture)
        {
            var number = double.Parse(value, currentCulture ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
            if (FactoryUnits.CostRateUnitStringCollection.Contains(from)) return Convert(number, from.GetCostRateUnitEnum(), to.GetCostRateUnitEnum(), hoursPerDay);
            if (FactoryUnits.EnergyConsumptionRateUnitStringCollection.Contains(from)) return Convert(number, from.GetEnergyConsumptionRateUnitEnum(), to.GetEnergyConsumptionRateUnitEnum());
            if (FactoryUnits.TimeUnitStringCollection.Contains(from)) return Convert(number, from.GetTimeUnitEnum(), to.GetTimeUnitEnum(), hoursPerDay);
            if (FactoryUnits.SpeedUnitStringCollection.Contains(from)) return Convert(number, from.GetSpeedUnitEnum(), to.GetSpeedUnitEnum());
            return number;
        }

        /// <summary>A rate given as text in the current culture.</summary>
        public static double Convert(string value, CostRateUnit from, CostRateUnit to, double hoursPerDay) =>
            Convert(double.Parse(value, CultureInfo.CurrentCulture), from, to, hoursPerDay);

        public static double ConvertToInternalValue(CostRate rate, double hoursPerDay) => Convert(rate, CostRate.InternalUnit, hoursPerDay);

        public static double ConvertToInternalValue(double value, CostRateUnit unit, double hoursPerDay) =>
            Convert(value, unit, CostRate.InternalUnit, hoursPerDay);

        public static double ConvertToInternalValue(double value, EnergyConsumptionRateUnit unit) =>
            Convert(value, unit, EnergyConsumptionRate.InternalUnit);

        public static double ConvertToInternalValue(double value, TimeUnit unit, double hoursPerDay) =>
            Convert(value, unit, Time.InternalUnit, hoursPerDay);

        public static double ConvertToInternalValue(double value, SpeedUnit unit) => Convert(value, unit, Speed.InternalUnit);

        static double Minutes(TimeUnit unit, double hoursPerDay)
        {
            switch (unit)
            {
                case TimeUnit.Seconds: return 1 / 60.0;
                case TimeUnit.Minutes: return 1;
                case TimeUnit.Hours: return 60;
                case TimeUnit.Days: return 60 * hoursPerDay;
                default: throw new ArgumentOutOfRangeException(nameof(unit));
            }
        }

        static double MetersPerMinute(SpeedUnit unit)
        {
            switch (unit)
            {
                case SpeedUnit.MetersPerSecond: return 60;
                case SpeedUnit.MetersPerMinute: return 1;
                case SpeedUnit.FeetPerSecond: return 0.3048 * 60;
                case SpeedUnit.FeetPerMinute: return 0.3048;
                default: throw new ArgumentOutOfRangeException(nameof(unit));
            }
        }
    }

    /// <summary>The units offered for each kind of value, and the unit a shown unit text names.</summary>
    public static partial class FactoryUnits
    {
        static readonly CostRateUnit[] s_costRateUnits = { CostRateUnit.PerSecond, CostRateUnit.PerMinute, CostRateUnit.PerHour, CostRateUnit.PerDay };

        public static IList<string> CostRateUnitStringCollection => s_costRateUnits.Select(u => u.ToDisplayString()).ToList();

        public static IList<string> EnergyConsumptionRateUnitStringCollection =>
            Enum.GetValues(typeof(EnergyConsumptionRateUnit)).Cast<EnergyConsumptionRateUnit>().Select(u => u.ToDisplayString()).ToList();

        public static IList<string> TimeUnitStringCollection => Enum.GetValues(typeof(TimeUnit)).Cast<TimeUnit>().Select(u => u.ToDisplayString()).ToList();

        public static IList<string> SpeedUnitStringCollection => Enum.GetValues(typeof(SpeedUnit)).Cast<SpeedUnit>().Select(u => u.ToDisplayString()).ToList();

        /// <summary>The short names of the length units, one per unit.</summary>
        public static IEnumerable<string> LengthUnitStrings => s_lengthShort;

        public static string ToDisplayString(this TimeUnit unit)
        {
            switch (unit)
            {
                case TimeUnit.Seconds: return "s";
                case TimeUnit.Minutes: return "min";
                case TimeUnit.Hours: return "hr";
                default: return "day";
            }
        }

        public static string ToDisplayString(this SpeedUnit unit)
        {
            switch (unit)
            {
                case SpeedUnit.MetersPerSecond: return "m/s";
                case SpeedUnit.MetersPerMinute: return "m/min";
                case SpeedUnit.FeetPerSecond: return "ft/s";
                default: return "ft/min";
            }
        }

        public static CostRateUnit GetCostRateUnitEnum(this string unit) =>
            s_costRateUnits.FirstOrDefault(u => u.ToDisplayString() == unit);

        public static EnergyConsumptionRateUnit GetEnergyConsumptionRateUnitEnum(this string unit) =>
            unit == EnergyConsumptionRateUnit.Watt.ToDisplayString() ? EnergyConsumptionRateUnit.Watt : EnergyConsumptionRateUnit.Kilowatt;

        public static TimeUnit GetTimeUnitEnum(this string unit) => Parse(unit, Time.InternalUnit, ToDisplayString);

        public static SpeedUnit GetSpeedUnitEnum(this string unit) => Parse(unit, Speed.InternalUnit, ToDisplayString);

        /// <summary>The length unit of a short name; a unit name in full is taken too.</summary>
        public static LengthUnit GetLengthUnitEnum(this string unit)
        {
            var index = Array.IndexOf(s_lengthShort, unit);
            if (index >= 0) return (LengthUnit)index;
            return Enum.TryParse(unit, true, out LengthUnit named) ? named : throw new ArgumentException(unit, nameof(unit));
        }

        /// <summary>The text of the internal unit of the kind of unit a shown unit text is of; the text itself when it is of no kind.</summary>
        public static string GetInternalUnits(string unit)
        {
            if (CostRateUnitStringCollection.Contains(unit)) return CostRate.InternalUnit.ToDisplayString();
            if (EnergyConsumptionRateUnitStringCollection.Contains(unit)) return EnergyConsumptionRate.InternalUnit.ToDisplayString();
            if (TimeUnitStringCollection.Contains(unit)) return Time.InternalUnit.ToDisplayString();
            if (SpeedUnitStringCollection.Contains(unit)) return Speed.InternalUnit.ToDisplayString();
            return unit;
        }

        static T Parse<T>(string unit, T otherwise, Func<T, string> toDisplayString) where T : struct =>
            Enum.GetValues(typeof(T)).Cast<T>().Where(u => toDisplayString(u) == unit).DefaultIfEmpty(otherwise).First();
    }
}
