using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Core.Utilities
{
    /// <summary>
    /// A block reference is a BIM connector when its annotation data (extended data of FACT_ACAD_ANNOTATION) holds the
    /// marker "BIMConnector" followed by the connector's text.
    /// </summary>
    public static class BIMConnectorUtils
    {
        public const string AnnotationApplication = "FACT_ACAD_ANNOTATION", ConnectorMarker = "BIMConnector";

        public static bool IsBIMConnector(this BlockReference reference)
        {
            var values = reference.GetXDataForApplication(AnnotationApplication)?.AsArray();
            return values != null && values.Skip(1).Zip(values.Skip(2), (marker, text) => ConnectorMarker.Equals(marker.Value) && text.Value is string)
                .Any(found => found);
        }
    }
}
