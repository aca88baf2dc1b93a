using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Core.DwgResources
{
    /// <summary>Reads values out of an object's extended data.</summary>
    public static class XDataUtilities
    {
        /// <summary>The first value of the given code in the application's group of the extended data; an empty string when there is none.</summary>
        public static object GetNamedValueInXData(ResultBuffer xdata, DxfCode code, string applicationName)
        {
            var inGroup = false;
            foreach (TypedValue value in xdata)
            {
                if (value.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                    inGroup = (string)value.Value == applicationName;
                else if (inGroup && value.TypeCode == (int)code)
                    return value.Value;
            }
            return string.Empty;
        }
    }
}
