// Part 002's comparison of doubles within a tolerance (the chaining request compares bulges and angles with zero).
using Autodesk.Factory.Core.Utilities;

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
    public static class DoubleExtensions
    {
        public static bool EqualsWithTolerance(this double value, double other)
        {
            return NumberExtensions.EqualsWithTolerance(value, other);
        }
    }
}
