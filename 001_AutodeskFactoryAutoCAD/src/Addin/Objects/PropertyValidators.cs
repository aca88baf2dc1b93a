/*
 * Predicates that decide whether text typed into a property field is acceptable; each one returns
 * false instead of throwing on bad input. The double checks parse with NumberStyles.Float in the
 * current culture, which rejects thousands separators: in en-US "1,000" fails while "1000.5"
 * passes. The two shift validators read the partner property's DataValue, so hours and shift count
 * are checked together.
 */
using System.Globalization;
using System.Collections.Generic;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    internal static class PropertyValidators
    {
        internal static bool ResourceNameValidator(string valueToValidator)
        {
            return valueToValidator.IsValidName();
        }

        internal static bool DoubleValidator(string valueToValidator)
        {
            double valueResult;
            return double.TryParse(valueToValidator, NumberStyles.Float, CultureInfo.CurrentCulture, out valueResult);
        }

        internal static bool PositiveDoubleValidator(string valueToValidator)
        {
            double valueResult;
            // Zero fails here but passes the non-negative check below.
            return double.TryParse(valueToValidator, NumberStyles.Float, CultureInfo.CurrentCulture, out valueResult) && valueResult > 0;
        }

        internal static bool NonNegativeDoubleValidator(string valueToValidator)
        {
            double valueResult;
            return double.TryParse(valueToValidator, NumberStyles.Float, CultureInfo.CurrentCulture, out valueResult) && valueResult >= 0;
        }

        internal static bool PositiveIntegerValidator(string valueToValidator)
        {
            int valueResult;
            // Parses with the default integer style, so "3.0" and "1e2" fail.
            return int.TryParse(valueToValidator, out valueResult) && valueResult > 0;
        }

        internal static bool PercentageValidator(string valueToValidator)
        {
            double valueResult;
            // Both ends are inclusive, so 0 and 100 are valid.
            return double.TryParse(valueToValidator, NumberStyles.Float, CultureInfo.CurrentCulture, out valueResult) && valueResult.LargerOrEqual(0) && valueResult.SmallerOrEqual(100);
        }

        internal static bool HoursPerShiftValidator(PropertyNameValue numberOfShiftsProperty, string valueToValidator)
        {
            double hoursResult;
            int numberOfShiftsResult;
            // The daily total must fit in 24 hours: 8 hours with 3 shifts gives 24 and passes,
            // while 9 with 3 gives 27 and fails. An unparsable shift count also fails.
            if (double.TryParse(valueToValidator, out hoursResult) &&
                hoursResult > 0 &&
                int.TryParse(numberOfShiftsProperty.DataValue, out numberOfShiftsResult) &&
                hoursResult * numberOfShiftsResult <= 24)
            {
                return true;
            }
            return false;
        }

        internal static bool NumberOfShiftsValidator(PropertyNameValue hoursPerShiftProperty, string valueToValidator)
        {
            int numberOfShiftsResult;
            double hoursResult;
            // Mirrors HoursPerShiftValidator with the roles swapped, and here the shift count must
            // be a positive integer.
            if (int.TryParse(valueToValidator, out numberOfShiftsResult) &&
                numberOfShiftsResult > 0 &&
                double.TryParse(hoursPerShiftProperty.DataValue, NumberStyles.Float, CultureInfo.CurrentCulture, out hoursResult) &&
                hoursResult * numberOfShiftsResult <= 24)
            {
                return true;
            }
            return false;
        }

        internal static bool UniqueIdentifierValidator(IEnumerable<ObjectId<Resource>> rootChildren, ObjectId<Resource> resourceId, string valueToValidator)
        {
            // An empty identifier is always allowed, even when other resources also have none.
            if (string.IsNullOrEmpty(valueToValidator))
            {
                return true;
            }

            foreach (var objectId in rootChildren)
            {
                if (objectId == resourceId)
                {
                    continue;   // this resource can carry the same identifier as itself
                }

                // The comparison is ordinal and case-sensitive, so "A1" and "a1" count as
                // different identifiers.
                if (objectId.Use(s => s.Identifier == valueToValidator))    // other resources cannot carry same identifier
                {
                    return false;
                }
            }

            return true;
        }
    }
}
