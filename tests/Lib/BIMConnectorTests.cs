/*
 * IsBIMConnector reads the annotation extended data: the application name with another key is not
 * enough, and only the key "BIMConnector" with its XML value counts.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Xunit;

public class BIMConnectorTests
{
    [Fact]
    public void ABlockIsAConnectorWhenItsAnnotationDataCarriesTheConnectorMarker()
    {
        var reference = new BlockReference(Point3d.Origin, ObjectId.Null);
        Assert.False(reference.IsBIMConnector());
        // Group code 1001 is the registered application name and 1000 a plain string, giving a
        // name, a key and a value.
        reference.XData = new ResultBuffer(new TypedValue(1001, "FACT_ACAD_ANNOTATION"), new TypedValue(1000, "Tag"), new TypedValue(1000, "A1"));
        Assert.False(reference.IsBIMConnector());
        reference.XData = new ResultBuffer(new TypedValue(1001, "FACT_ACAD_ANNOTATION"), new TypedValue(1000, "BIMConnector"), new TypedValue(1000, "<BIMConnector />"));
        Assert.True(reference.IsBIMConnector());
    }
}
