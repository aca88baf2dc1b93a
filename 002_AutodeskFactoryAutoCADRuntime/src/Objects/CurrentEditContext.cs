/*
 * Holds the object being edited and the factory document as two untyped, settable references.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    public class CurrentEditContext : ICurrentEditContext
    {
        public object EditObject { get; set; }
        public object FactoryDocument { get; set; }
    }
}
