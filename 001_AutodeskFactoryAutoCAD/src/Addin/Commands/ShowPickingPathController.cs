/*
 * Scopes forced visibility of explicit connection paths. The constructor adds each given
 * operation's next-connection path that is in `ExplicitPath` mode to the shared
 * `ExplicitPathVisibility.MustShowPaths` and regenerates the view. `Dispose` empties that entire
 * set, including entries it did not add, and regenerates again, so it belongs in a `using` block.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class ShowPickingPathController : IDisposable
    {
        private Editor m_editor;

        public ShowPickingPathController(Editor editor, IList<ObjectId<Operation>> pickingFrom)
        {
            m_editor = editor;

            foreach (ObjectId<Operation> operationId in pickingFrom)
            {
                OperationConnection nextOp = operationId.Use((Operation op) => op.NextOperation);
                if(nextOp != null && nextOp.PathMode == ConnectionMode.ExplicitPath)
                { 
                    ExplicitPathVisibility.MustShowPaths.Add(operationId.Use((Operation op) => op.NextOperation.ExplicitPath));
                }
            }

            m_editor.Regen();
        }

        public void Dispose()
        {
            ExplicitPathVisibility.MustShowPaths.Clear();
            m_editor.Regen();
        }
    }
}
