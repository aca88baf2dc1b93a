using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Core.DwgResources
{
    /// <summary>Text added to a result buffer as drawing-file strings.</summary>
    public static class ResultBufferExtensions
    {
        /// <summary>The longest string one value of a drawing file holds.</summary>
        public const int MaxDxfStringLength = 255;

        public static void AddValue(this ResultBuffer buffer, string value) => buffer.Add(new TypedValue((int)DxfCode.Text, value));

        /// <summary>Adds the text as strings of at most MaxDxfStringLength characters, in order (one empty string for empty text); a reader joins them again.</summary>
        public static void AddDxfString(this ResultBuffer buffer, string value)
        {
            int start = 0;
            do
            {
                int length = System.Math.Min(MaxDxfStringLength, value.Length - start);
                buffer.AddValue(value.Substring(start, length));
                start += length;
            }
            while (start < value.Length);
        }
    }
}
