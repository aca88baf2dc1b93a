// Part 002's comparison of doubles within a tolerance (the chaining request compares bulges and angles with zero).
using System;

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
    public static class DoubleExtensions
    {
        private const double Tolerance = 1e-10;

        public static bool EqualsWithTolerance(this double value, double other)
        {
            return Math.Abs(value - other) <= Tolerance;
        }
    }
}
