/*
 * Handles a drop onto the drawing. It copies a short from the drag data into the DYNMODE system
 * variable, then queues the asset-instance command on the active document.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime;
using System.Windows.Forms;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    internal sealed class AssetDropTarget : Autodesk.AutoCAD.Windows.DropTarget
    {
        public override void OnDrop(DragEventArgs e)
        {
            if (e != null && e.Data != null)
            {
                short dynMode = (short)e.Data.GetData(typeof(short));
                AcApp.SetSystemVariable("DYNMODE", dynMode);
            }
            // The command is queued even when the drop carries no data, so the DYNMODE step is
            // skipped rather than required.
            AcApp.DocumentManager.MdiActiveDocument.SendCommandToExecute("_FACT_AssetInstance", SendCommandOptions.WaitForPrerequisite | SendCommandOptions.ActivateInventor | SendCommandOptions.ActivateDocumentTab);
        }
    }
}
