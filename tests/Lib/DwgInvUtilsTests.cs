/*
 * The stored project file path must stay the same after the drawing moves: once
 * ResetInventorProjectFile is given the new location and the drawing is saved there, the same
 * absolute path is still reported.
 */
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.DwgUtils;
using Xunit;

public class DwgInvUtilsTests
{
    [Fact]
    public void TheProjectFileStaysTheSameWhenTheDrawingIsSavedElsewhere()
    {
        var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        // The drawings sit at different depths, a/Line1.dwg and b/c/Line1.dwg, from the project at
        // a/lib/Parts.ipj; the project file is never created, only its path is stored.
        string first = Path.Combine(root, "a", "Line1.dwg"), second = Path.Combine(root, "b", "c", "Line1.dwg"), project = Path.Combine(root, "a", "lib", "Parts.ipj");
        Directory.CreateDirectory(Path.GetDirectoryName(first));
        Directory.CreateDirectory(Path.GetDirectoryName(second));
        var db = new Database(true, true);
        db.SaveAs(first, DwgVersion.Current);
        DwgInvUtils.SetInventorProjectFile(db, project);
        Assert.Equal(project, DwgInvUtils.GetInventorProjectFile(db));

        // Reset is called with the new path before the save there.
        DwgInvUtils.ResetInventorProjectFile(db, second);
        db.SaveAs(second, DwgVersion.Current);
        Assert.Equal(project, DwgInvUtils.GetInventorProjectFile(db));
    }
}
