/*
 * Reaches three non-public AcTcUiManager methods through reflection and calls them with a pinned
 * string pointer. The test creates a tool palette group named "Layouts" under the current palette
 * set's group, finds it by name, deletes it, and expects the lookup to return null afterwards.
 */
using System;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.ToolPaletteExtension;
using CadHost;
using Xunit;

public unsafe class AcTcUiManagerTests
{
    delegate CAcTcUiToolPaletteGroup* Create(char* name, CAcTcUiToolPaletteGroup* parent);
    delegate CAcTcUiToolPaletteGroup* Find(char* name);
    delegate void Delete(char* name);

    /// <summary>
    /// Binds the named non-public instance method to manager as the delegate type T. The delegate
    /// signature must match the method's, or CreateDelegate throws.
    /// </summary>
    static T Method<T>(AcTcUiManager manager, string name) where T : Delegate =>
        (T)Delegate.CreateDelegate(typeof(T), manager, typeof(AcTcUiManager).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance));

    [Fact]
    public void GroupsAreCreatedFoundAndDeletedByName()
    {
        var manager = new AcTcUiManager();
        var find = Method<Find>(manager, "FindGroup");
        // fixed pins the string so the char pointer stays valid for every call inside the block.
        fixed (char* name = "Layouts")
        {
            // The parent is the palette set's group returned by GetGroup(true).
            var created = Method<Create>(manager, "CreateNewGroup")(name, ToolPaletteManager.Current.ToolPaletteSet.GetGroup(true));
            Assert.True(created != null && find(name) == created);
            Method<Delete>(manager, "DeleteGroupInternal")(name);
            Assert.True(find(name) == null);
        }
    }
}
