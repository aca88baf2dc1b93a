using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Models
{
    public sealed partial class ObjectTree
    {
        /// <summary>A new tree that reports its filing to the handler.</summary>
        public unsafe ObjectTree(IDwgFilerHandler handler) : this(General.NewObjectTree(handler), true)
        {
        }

        /// <summary>Records a change; undoing the transaction hands it back to the handler's ApplyChange.</summary>
        public unsafe void SetChange(int change, ObjectId id, string value)
        {
            General.SetObjectTreeChange(this.GetWriteEnabledImpObj(), change, id, value);
        }
    }
}
