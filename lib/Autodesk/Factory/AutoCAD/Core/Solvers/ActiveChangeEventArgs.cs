using System;

namespace Autodesk.Factory.AutoCAD.Core.Solvers
{
    /// <summary>Tells that an analysis (optimization) of a drawing became active or inactive.</summary>
    public class ActiveChangeEventArgs : EventArgs
    {
        public ActiveChangeEventArgs(bool isActive) { IsActive = isActive; }

        public bool IsActive { get; }
    }
}
