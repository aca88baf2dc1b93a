// Stand-in for the host's layer colours and current layer (the product libraries' needs): true colours, a layer's colour, CLAYER.
using System.Linq;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.Colors
{
    public sealed partial class Color
    {
        Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public static Color FromRgb(byte red, byte green, byte blue) => new Color(red, green, blue);
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class LayerTableRecord
    {
        Color m_color = Color.FromRgb(255, 255, 255);

        /// <summary>The layer's colour (white for a new layer).</summary>
        public Color Color
        {
            get { AssertReadEnabled(); return m_color; }
            set { AssertWriteEnabled(); m_color = value; }
        }
    }

    public sealed partial class Database
    {
        ObjectId m_clayer;

        /// <summary>CLAYER: the layer new entities go on (layer 0 until set).</summary>
        public ObjectId Clayer
        {
            get => m_clayer.IsNull ? ((LayerTable)Find(LayerTableId)).m_records["0"] : m_clayer;
            set => m_clayer = value;
        }
    }
}
