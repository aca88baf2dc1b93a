using System;
using System.IO;
using Autodesk.Factory.DataManagement;
using Autodesk.Factory.FileManagementSystem.Common;
using Vault;
using Xunit;

public class FileManagementTests
{
    [Fact]
    public void AManagedLayoutTakesOnlyNewerRevisionsFromTheVault()
    {
        string workspace = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        string store = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        string drawing = Path.Combine(workspace, "Line1.dwg"), data = Path.Combine(workspace, "Line1.LayoutData");
        File.WriteAllText(drawing, "local drawing");
        File.WriteAllText(Path.Combine(store, "Line1.dwg"), "vault drawing");
        File.WriteAllText(Path.Combine(store, "Line1.LayoutData"), "vault data");
        // Backdating the vault drawing by a day makes the local file the newer one.
        File.SetLastWriteTimeUtc(Path.Combine(store, "Line1.dwg"), DateTime.UtcNow.AddDays(-1));
        try
        {
            DataManagementSystem.WorkspaceFolder = workspace;
            VaultServer.StoreFolder = store;
            // The update is called on the drawing's path alone; the companion .LayoutData file
            // beside it is expected to come from the vault too.
            drawing.UpdateFileToLatest(true, true);
            Assert.Equal("local drawing", File.ReadAllText(drawing));
            Assert.Equal("vault data", File.ReadAllText(data));
        }
        finally
        {
            DataManagementSystem.WorkspaceFolder = null;
            VaultServer.StoreFolder = null;
        }
    }
}
