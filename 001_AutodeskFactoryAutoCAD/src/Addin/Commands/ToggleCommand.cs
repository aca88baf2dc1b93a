/*
 * Abstract base for add-in commands that keeps a close flag, false unless set at construction.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Main;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal abstract class ToggleCommand : AddinCommand
    {
        private bool closeIt = false;
        public ToggleCommand(string internalName, bool close = false)
        {
            this.closeIt = close;
        }

    }
}
