using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Core.Utilities
{
    /// <summary>The annotation attributes an asset block defines: which they are.</summary>
    public static partial class AnnotationUtils
    {
        /// <summary>Whether the definition is one of the annotation attributes (known by its tag).</summary>
        public static bool IsAnnotationAttribute(this AttributeDefinition definition) =>
            new[] { AssetTagTag, AssetTagExtTag, OwnerLabelTag, OwnerLabelExtTag }.Any(tag => string.Equals(definition.Tag, tag, StringComparison.OrdinalIgnoreCase));
    }
}
