using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Autodesk.Factory.Core.FDMUtils
{
    /// <summary>The units of a document: the factor from the data model's lengths and angles to its own, and their names.</summary>
    public class DocUnitInfo
    {
        public double DocLengthUnitFactor { get; set; } = 1.0;
        public string DocLengthUnitString { get; set; }
        public double DocAngleUnitFactor { get; set; } = 1.0;
        public string DocAngleUnitString { get; set; }
    }

    /// <summary>Values of the factory data model written in a document's units.</summary>
    public static class FDMUtils
    {
        public const string LengthUnitsType = "Length";
        public const string AngleUnitsType = "Angle";

        /// <summary>
        /// A number of the given units type (Length or Angle) turned from the data model's units into the document's (or back),
        /// with the unit's name after it when includeUnits; a value of another type, or not a number, comes back as it is.
        /// </summary>
        public static string GetValueStringByUnitType(string value, string unitsType, bool dataModelToDocument, bool includeUnits, DocUnitInfo unitInfo)
        {
            double factor;
            string unit;
            if (string.Equals(unitsType, LengthUnitsType, StringComparison.OrdinalIgnoreCase))
            {
                factor = unitInfo.DocLengthUnitFactor;
                unit = unitInfo.DocLengthUnitString;
            }
            else if (string.Equals(unitsType, AngleUnitsType, StringComparison.OrdinalIgnoreCase))
            {
                factor = unitInfo.DocAngleUnitFactor;
                unit = unitInfo.DocAngleUnitString;
            }
            else
                return value;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out var number) || factor == 0)
                return value;
            var converted = (dataModelToDocument ? number * factor : number / factor).ToString(CultureInfo.CurrentCulture);
            return includeUnits && !string.IsNullOrEmpty(unit) ? converted + " " + unit : converted;
        }
    }

    /// <summary>The file steps of the factory data model's layouts.</summary>
    public static class FDMSyncUtils
    {
        /// <summary>Asks where a new layout file goes (a drawing); null when the user cancels.</summary>
        public static string PromptForLayoutFileName(string initialDirectory, string defaultFileName)
        {
            using (var dialog = new SaveFileDialog { InitialDirectory = initialDirectory, FileName = defaultFileName, DefaultExt = "dwg", Filter = "Drawing (*.dwg)|*.dwg" })
                return dialog.ShowDialog() == DialogResult.OK ? Path.GetFullPath(dialog.FileName) : null;
        }
    }
}
