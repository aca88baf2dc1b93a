using System;

namespace Autodesk.Factory.Core.Utilities
{
    public static class NumberExtensions
    {
        const double Tolerance = 1e-10;

        /// <summary>Whether a value is larger than another by more than the tolerance.</summary>
        public static bool Larger(this double value, double other) => value - other > Tolerance;

        /// <summary>Whether a value is larger than another or equal to it within the tolerance.</summary>
        public static bool LargerOrEqual(this double value, double other) => value - other >= -Tolerance;

        /// <summary>Whether a value is smaller than another by more than the tolerance.</summary>
        public static bool Smaller(this double value, double other) => other - value > Tolerance;

        /// <summary>Whether a value is smaller than another or equal to it within the tolerance.</summary>
        public static bool SmallerOrEqual(this double value, double other) => other - value >= -Tolerance;

        /// <summary>Whether two values differ by no more than the tolerance.</summary>
        public static bool EqualsWithTolerance(this double value, double other) => Math.Abs(value - other) <= Tolerance;
    }
}
