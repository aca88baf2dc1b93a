/*
 * Holds shared string constants for tab identifiers, a file extension with its leading dot, and
 * property group and property names.
 */
namespace Autodesk.Factory.AutoCAD.Addin.Utilities
{
    public static class AssetBuilderConstants
    {
        public const string assetBuilderTabId = "FACTAPPLICATION.AssetBuilderTab";

        public const string BlockEditorTabId = "ID_BlockEditorTab";

        public const string BlockEditorCloseTabId = "ID_BlockEditorCloseTab";

        public const string NWCFileExtension = ".nwc";

        public const string RepresentationPropertyGroup = "BasicInfo";

        public const string PivotProperty = "Pivot";
    }
}
