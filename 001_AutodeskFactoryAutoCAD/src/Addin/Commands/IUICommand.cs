namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Marks a command that the add-in's user interface (ribbon, menus, palettes) offers to the user.
    /// </summary>
    internal interface IUICommand
    {
    }
}
