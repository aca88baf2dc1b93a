using System;
using System.Windows.Data;

namespace Autodesk.Factory.AutoCAD.Addin.Ribbon
{
    /// <summary>
    /// Combines several enable flags into one; a value that is not a bool counts as disabled.
    /// </summary>
    public class EnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // No inputs count as disabled rather than as all true.
            if (values.Length == 0)
                return false;

            foreach(var v in values)
            {
                if (!(v is bool) || !((bool)v))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// One-way only; nothing is converted back.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
