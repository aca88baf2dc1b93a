/*
 * Duplicates the one station (resource instance) selected on the browser's Resources tab as the
 * FACT_CopyStation command, enabled only in model space when no in-place xref edit is active.
 * Inside a single transaction it collects the resource's drawing geometry, and entities on a
 * locked layer stop the copy with an error. If geometry exists it is deep-cloned into model space;
 * otherwise a new ResourceInstance is built in the model container under a generated name, and the
 * properties palette is refreshed when visible. Only the end of the transaction block commits.
 */
using System.Linq;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.Main;
using AddinResources = Autodesk.Factory.AutoCAD.Addin.Properties.Resources;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    using AutoCAD = Autodesk.AutoCAD;
    using FactoryModels = Autodesk.Factory.Models;
    using DwgUtilities=Autodesk.Factory.DwgUtils;
    internal sealed class ResourceCopyCommand : FactoryAddinCommand
    {
        public const string COMMAND_STRING = "FACT_CopyStation";

        public ResourceCopyCommand()
        {
            this.CommandString = ResourceCopyCommand.COMMAND_STRING;
        }

        [AutoCAD.Runtime.CommandMethod("FACT",
            ResourceCopyCommand.COMMAND_STRING, AutoCAD.Runtime.CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            this.Execute();
        }

        protected override bool OnCanExecute()
        {
            var ribbon = FactoryAddin.RibbonViewModel;
            if (ribbon.NotInPlaceEditXRef && ribbon.InModelSpace)
            {
                return true;
            }
            return false;
        }

        protected override void OnExecute(FactoryDocument factDoc)
        {
            var selectedResources = factDoc.GetBrowserViewModelSelectedNodes(
                Autodesk.Factory.AutoCAD.Addin.Objects.ResourceBrowserPalette.ResourceBrowserTab.Resources);

            // Zero or several selected nodes end the command silently; only a single selection is
            // copied.
            if (selectedResources.Count != 1)
            {
                return;
            }

            // A selected node whose data object is not a ResourceInstance is ignored.
            var resource = selectedResources.ElementAt(0).DataObject as FactoryModels.ResourceInstance;
            if (resource == null) { return; }

            var nativeDb = factDoc.NativeDocument;

            using (var trans = nativeDb.Database.TransactionManager.StartTransaction())
            {
                var geometries = DwgResourceUtilities.GetAllGeometries(resource, nativeDb.Database);
                if (DwgUtilities.LayerUtilities.IsAnyEntityOnLockedLayer(geometries))
                {
                    // Returning here disposes the transaction without Commit, so AutoCAD aborts it
                    // and nothing is copied.
                    ErrorReporter.ReportError(AddinResources.StationCopyFailed, AddinResources.StationCopyFailedDetailLockedLayer);
                    return;
                }

                if (geometries.Any())
                {
                    var modelSpace = AutoCAD.DatabaseServices.SymbolUtilityServices.GetBlockModelSpaceId(nativeDb.Database);
                    var ids = new AutoCAD.DatabaseServices.ObjectIdCollection(geometries.ToArray());
                    // Clones are appended to model space; the fresh IdMapping is not kept, and
                    // false means reference translation is not deferred but done within this call.
                    nativeDb.Database.DeepCloneObjects(ids, modelSpace, new AutoCAD.DatabaseServices.IdMapping(), false);
                }
                else
                {
                    var container = factDoc.ResourceService.FactoryModel.ModelsContainer;
                    // The new name is worked out from the root resource's current children
                    // together with the source resource.
                    var resName = ResourceUtilities.SetCopiedResourceName(container.ResourceRootId.Use(model => model.Children), resource);
                    // This will auto add to parent
                    var newRes = new FactoryModels.ResourceInstance(container, resource, resName);
                    var paletteSet = PaletteContainer.GetPaletteSet(PaletteContainer.WhichPalette.ResourceProperties);
                    if (paletteSet.PaletteSet != null
                        && paletteSet.PaletteSet.Visible) // If property palette isn't visible, open PropertyPalette need to read "activedSelection" from fact document. But we should avoid open separate factory document.
                    {
                        // use refresh to fresh new pallete, because when we copy/paste many items at a time, the name and summary  will be
                        // wrong, when switch the selected row.
                        paletteSet.Refresh(nativeDb);
                    }
                }
                // Commit is reached only when neither early return fired.
                trans.Commit();
            }
        }
    }
}
