/*
 * Declares an empty utility class with only a public parameterless constructor.
 */
namespace Autodesk.Factory.AutoCAD.Utilities
{
    public class ArxUtils
    {
        public ArxUtils()
        {
        }
    }
}
