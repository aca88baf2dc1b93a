// Stand-in for the host's text styles and text placement (part 001's needs): the text style table with its "Standard" style, a style's font, and a text's position, height and style.
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class TextStyleTable : SymbolTable { }

    /// <summary>A text style: its name and the font it draws with.</summary>
    public partial class TextStyleTableRecord : SymbolTableRecord
    {
        FontDescriptor m_font = new FontDescriptor("", false, false, 0, 0);

        public FontDescriptor Font
        {
            get { AssertReadEnabled(); return m_font; }
            set { AssertWriteEnabled(); m_font = value; }
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteString(m_font.TypeFace); filer.WriteBoolean(m_font.Bold); filer.WriteBoolean(m_font.Italic);
            filer.WriteInt32(m_font.CharacterSet); filer.WriteInt32(m_font.PitchAndFamily);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            m_font = new FontDescriptor(filer.ReadString(), filer.ReadBoolean(), filer.ReadBoolean(), filer.ReadInt32(), filer.ReadInt32());
        }
    }

    public sealed partial class Database
    {
        ObjectId m_textStyleTableId;

        /// <summary>The text style table, with the "Standard" style every drawing has (made on first use, outside any undo;
        /// a drawing read from a file keeps its own).</summary>
        public ObjectId TextStyleTableId
        {
            get
            {
                if (!(Find(m_textStyleTableId) is TextStyleTable))
                    m_textStyleTableId = Objects.OfType<TextStyleTable>().FirstOrDefault()?.ObjectId ?? ObjectId.Null;
                return Table<TextStyleTable, TextStyleTableRecord>(ref m_textStyleTableId, "Standard");
            }
        }
    }

    /// <summary>Single-line text (and so attributes and their definitions): where it stands, how high and in which style.</summary>
    public partial class DBText
    {
        Point3d m_position;
        double m_height = 1;
        ObjectId m_textStyleId;

        public Point3d Position
        {
            get { AssertReadEnabled(); return m_position; }
            set { AssertWriteEnabled(); m_position = value; }
        }

        public double Height
        {
            get { AssertReadEnabled(); return m_height; }
            set { AssertWriteEnabled(); m_height = value; }
        }

        public ObjectId TextStyleId
        {
            get { AssertReadEnabled(); return m_textStyleId; }
            set { AssertWriteEnabled(); m_textStyleId = value; }
        }

        /// <summary>Moves the text; its height scales with the transform.</summary>
        public override void TransformBy(Matrix3d transform)
        {
            AssertWriteEnabled();
            m_position = m_position.TransformBy(transform);
            m_height *= transform.GetScale();
        }

        internal void PlacementOut(DwgFiler filer) { filer.WritePoint3d(m_position); filer.WriteDouble(m_height); filer.WriteSoftPointerId(m_textStyleId); }
        internal void PlacementIn(DwgFiler filer) { m_position = filer.ReadPoint3d(); m_height = filer.ReadDouble(); m_textStyleId = filer.ReadSoftPointerId(); }
    }
}
