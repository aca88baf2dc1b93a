// Stand-in for the host's text entities, annotation scales and tooltip settings (part 002's needs): single-line and multi-line text, block attributes, progressive tooltips.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class DBText : Entity
    {
        string m_text = "";

        public string TextString
        {
            get { AssertReadEnabled(); return m_text; }
            set { AssertWriteEnabled(); m_text = value; }
        }

        public override void DwgOutFields(DwgFiler filer) { base.DwgOutFields(filer); filer.WriteString(m_text); PlacementOut(filer); }
        public override void DwgInFields(DwgFiler filer) { base.DwgInFields(filer); m_text = filer.ReadString(); PlacementIn(filer); }
    }

    public partial class MText : Entity
    {
        string m_contents = "";

        public string Contents
        {
            get { AssertReadEnabled(); return m_contents; }
            set { AssertWriteEnabled(); m_contents = value; }
        }

        public override void DwgOutFields(DwgFiler filer) { base.DwgOutFields(filer); filer.WriteString(m_contents); }
        public override void DwgInFields(DwgFiler filer) { base.DwgInFields(filer); m_contents = filer.ReadString(); }
    }

    /// <summary>An attribute of a block reference: single-line text, or multi-line text when it is a multi-line attribute.</summary>
    public partial class AttributeReference : DBText
    {
        bool m_isMText;
        string m_mtext = "";

        public bool IsMTextAttribute
        {
            get { AssertReadEnabled(); return m_isMText; }
            set { AssertWriteEnabled(); m_isMText = value; }
        }

        /// <summary>The multi-line text (a copy outside the drawing); setting it makes this a multi-line attribute.</summary>
        public MText MTextAttribute
        {
            get { AssertReadEnabled(); return new MText { Contents = m_mtext }; }
            set { AssertWriteEnabled(); m_mtext = value.Contents; m_isMText = true; }
        }

        public override void DwgOutFields(DwgFiler filer) { base.DwgOutFields(filer); filer.WriteBoolean(m_isMText); filer.WriteString(m_mtext); filer.WriteBoolean(m_invisible); filer.WriteString(Tag); }
        public override void DwgInFields(DwgFiler filer) { base.DwgInFields(filer); m_isMText = filer.ReadBoolean(); m_mtext = filer.ReadString(); m_invisible = filer.ReadBoolean(); Tag = filer.ReadString(); }
    }
}

namespace Autodesk.Windows
{
    public static partial class ComponentManager
    {
        public static ToolTipSettings ToolTipSettings { get; } = new ToolTipSettings();
    }

    /// <summary>How tooltips show: after a first delay, then (progressive display, on by default) a second section after
    /// another; delays in milliseconds.</summary>
    public partial class ToolTipSettings
    {
        public bool IsProgressiveDisplayEnabled { get; set; } = true;
        public int InitialShowDelay { get; set; } = 1000;
        public int ProgressiveDisplayDelay { get; set; } = 2000;
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An annotation scale of a drawing: paper units per drawing unit.</summary>
    public partial class AnnotationScale
    {
        public double Scale { get; set; } = 1;
    }
}
