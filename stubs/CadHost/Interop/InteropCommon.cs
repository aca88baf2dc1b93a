// Stand-in for the host's automation type library's common interfaces (no COM here): a drawing's database, which the
// document's automation interface extends.
namespace Autodesk.AutoCAD.Interop.Common
{
    /// <summary>A drawing's database as automation sees it.</summary>
    public interface IAcadDatabase
    {
    }
}
