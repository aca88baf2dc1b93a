/*
 * Browser node for an operation instance in the process tree. It builds the context menu based on
 * whether the operation is listed among the model's root operation instances. It picks the job or
 * operation icon, and keeps its secondary name in step when its primary resource or input part is
 * renamed. When selected, it gathers the resources along the selected operations' chains, selects
 * their drawing entities and shows the shared connection controller. Menu actions only queue named
 * commands on the document, and the include-in-analysis menu item is created lazily and shared by
 * the menu build and SetIncludeInAnalysisChecked.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using OperationProduct = Autodesk.Factory.AutoCAD.Models.OperationProduct;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    internal sealed class OperationNodeViewModel : FactoryNodeViewModel
    {
        /// <summary>
        /// Cached include-in-analysis menu item; it stays null for operations that are not root
        /// operation instances, because the getter only creates it for root operation instances.
        /// </summary>
        private Autodesk.Factory.Core.Browser.ContextMenuViewModel m_includeInAnalysisMenu;

        public OperationInstance OperationInstance => DataObject as OperationInstance;
        /// <summary>
        /// Created on first read and then reused, so the checked state set by
        /// SetIncludeInAnalysisChecked and AddContextMenuItems lands on the same item; for non-root
        /// operations the getter returns null.
        /// </summary>
        public Autodesk.Factory.Core.Browser.ContextMenuViewModel IncludeInAnalysisMenu
        {
            get 
            {
                if (EnableAppendContextMenuCommand() && m_includeInAnalysisMenu == null)
                    m_includeInAnalysisMenu = new Autodesk.Factory.Core.Browser.ContextMenuViewModel(Resources.IncludeInAnalysis, new RelayCommand(IncludeInAnalysis), true, true, false, "");
                return m_includeInAnalysisMenu;
            }
        }

        public OperationNodeViewModel(OperationInstance operation, BrowserNodeViewModel parent, FactoryDocument doc)
            : base(operation, parent, doc) { }

        /// <summary>
        /// Guarded by the same root check as the getter, because for other operations the getter
        /// returns null and the assignment would have no item to set.
        /// </summary>
        public void SetIncludeInAnalysisChecked(bool value)
        {
            if (EnableAppendContextMenuCommand())
                IncludeInAnalysisMenu.IsChecked = value;
        }

        /// <summary>
        /// Order matters: include-in-analysis is inserted at the front, append and redefine-path
        /// come before the base class items, and Properties is always added last.
        /// </summary>
        protected override void AddContextMenuItems(ContextMenuItemCollection items)
        {
            if (EnableAppendContextMenuCommand())
            {
                // The analysis item is offered only while optimization is active; its check mark
                // is refreshed from the analysis job list each time the menu is built, and it is
                // unchecked when there is no analysis engine.
                if (FactoryDocument.Database.IsOptimizationActive)
                {
                    TransportationAnalysis analysis = FactoryDocument.Database.AnalysisEngine;
                    IncludeInAnalysisMenu.IsChecked = analysis?.Jobs.Contains(OperationInstance.ObjectId) ?? false;
                    items.Insert(0, IncludeInAnalysisMenu);
                }
                items.Add(Resources.AppendStation, new RelayCommand(Add), "", false);
            }

            if (EnableRedefinePathContextMenuCommand())
            {
                items.Add(Resources.RedefinePath, new RelayCommand(RedefinePath), "", false);
            }

            base.AddContextMenuItems(items);

            items.Add(Resources.BrowserProperties, new RelayCommand(ShowProperty), "", false);
        }

        /// <summary>
        /// An operation with no parent operation shows the job icon and a nested operation shows
        /// the operation icon; a new bitmap is built on each read.
        /// </summary>
        public override ImageSource ImageSource
        {
            get
            {
                if (OperationInstance.ParentOperationInstance == null)
                {
                    return new BitmapImage(BuiltInImages.JobUri);
                }
                return new BitmapImage(BuiltInImages.OperationUri);
            }
        }

        /// <summary>
        /// Returns early when no object is given. The base class handles the rename first; this
        /// node then refreshes its secondary name when the renamed object is its primary resource
        /// or, for a parent-less operation, its input part. Only then does it record the change
        /// code for undo on the Processes browser.
        /// </summary>
        protected override void OnFactoryObjectRenamed(object sender, ObjectModifiedEventArgs<FactoryObject> e)
        {
            FactoryObject modifiedObject = e.ObjectModified;
            if (modifiedObject == null)
            {
                return;
            }

            base.OnFactoryObjectRenamed(sender, e);

            bool needUpdateResourceBrowser = false;
            if (OperationInstance.PrimaryResourceInstance != null
                && OperationInstance.PrimaryResourceInstance.Equals(modifiedObject))
            {
                needUpdateResourceBrowser = true;
                // The first format argument is left empty, so only the renamed object's display
                // name fills the name format.
                SecondaryName = string.Format(CultureInfo.CurrentCulture, Resources.OperationTreeNameFormat, 
                    string.Empty, modifiedObject.DisplayName);
            }
            else if (OperationInstance.ParentOperationInstance == null)
            {
                // Root OperationInstance: rename the resource's name in Process Browser
                OperationProduct resource = OperationInstance.InputPart;
                // Reached only when the primary resource did not match; a null Part leaves the
                // name unchanged.
                if (resource.Part != null && resource.Part.Equals(modifiedObject))
                {
                    needUpdateResourceBrowser = true;
                    SecondaryName = string.Format(CultureInfo.CurrentCulture, Resources.OperationTreeNameFormat, 
                       string.Empty, modifiedObject.DisplayName);
                }
            }

            // Undo is recorded only when the secondary name changed; if the Processes tab's model
            // is not a FactoryDocumentBrowserViewModel the cast yields null and nothing is
            // recorded.
            if (needUpdateResourceBrowser)
            {
                FactoryDocumentBrowserViewModel resourceBrowserVM
                    = FactoryDocument.GetBrowserViewModel(ResourceBrowserPalette.ResourceBrowserTab.Processes) as FactoryDocumentBrowserViewModel;
                resourceBrowserVM?.RecordChangeForUndo(e.ChangeCode);
            }
        }

        /// <summary>
        /// Splits the selected operation nodes into operations that have a root operation and
        /// rootless ones whose primary resource is taken directly. It then collects resources down
        /// each chain from its root, selects their drawing entities and shows the connection
        /// controller for each chain. For example, with one selected operation whose root has
        /// resource A and whose next operations B and C have resources, the implied selection
        /// covers the entities of A, B's and C's resources.
        /// </summary>
        public override void NodeSelected()
        {
            base.NodeSelected();

            List<OperationInstance> opInstances = new List<OperationInstance>();
            List<ResourceInstance> resourceInstances = new List<ResourceInstance>();
            
            // Selected nodes that are not operation nodes are skipped.
            foreach (BrowserNodeViewModel node in FactoryDocumentBrowserViewModel.SelectedNodes)
            {
                var opNode = node as OperationNodeViewModel;
                if (opNode == null)
                {
                    continue;
                }
                var opInstance = opNode.OperationInstance;

                // IsInNodeSelection is raised while chain operations are collected, and it is
                // lowered at the end or in the early return below.
                if (opInstance.RootOperationInstance != null)
                {
                    opInstances.Add(opInstance);
                    FactoryDocument.ConnectionController.IsInNodeSelection = true;
                }
                else if (opInstance.PrimaryResourceInstance != null)
                {
                    resourceInstances.Add(opInstance.PrimaryResourceInstance);
                }
            }

            // If this node has a primary resource and its parent operation is among the selected
            // chain operations, only this operation is reported as selected and the drawing
            // selection is left unchanged.
            if (OperationInstance.PrimaryResourceInstance != null)
            {
                foreach (var selectedOp in opInstances)
                {
                    if (selectedOp.Equals(OperationInstance.ParentOperationInstance))
                    {
                        FactoryDocument.ConnectionController.IsInNodeSelection = false;
                        OnFactoryObjectSelected(this, OperationInstance);
                        return;
                    }
                }
            }

            foreach (var opIns in opInstances)
            {
                var rootOpIns = opIns.RootOperationInstance;
                if (rootOpIns.PrimaryResourceInstance != null)
                {
                    resourceInstances.Add(rootOpIns.PrimaryResourceInstance);
                }

                // The first link is handled here starting from the root, and
                // GetNextOperationResources then continues from its end operation down the rest of
                // the chain.
                var nextConnection = rootOpIns.NextOperation;
                if (nextConnection != null && nextConnection.EndOperationInstance != null)
                {
                    OperationInstance endOp = nextConnection.EndOperationInstance;
                    if (endOp.PrimaryResourceInstance != null)
                    {
                        resourceInstances.Add(endOp.PrimaryResourceInstance);
                    }
                    var nextResources = GetNextOperationResources(endOp);
                    resourceInstances.AddRange(nextResources);
                }
            }

            // Each resource's 2D representation data is turned into drawing object ids, and those
            // ids become the editor's implied selection.
            var objIds = new List<ObjectId>();
            Document doc = FactoryDocument.NativeDocument;
            foreach (ResourceInstance resourceInstance in resourceInstances)
            {
                objIds.AddRange(DwgResourceEntity.GetObjectIdsFromRepresentationData(resourceInstance.Representation2DData));
            }
            ObjectId[] ids = objIds.ToArray();
            doc.Editor.SetImpliedSelection(ids);
            OnFactoryObjectSelected(this, OperationInstance);

            // Each chain's root is set on the shared connection controller before Show is called;
            // Show gets true only for the first entry in the list.
            foreach (var opInstance in opInstances)
            {
                OperationInstance rootOp = opInstance.RootOperationInstance;
                if (rootOp != null)
                {
                    FactoryDocument.ConnectionController.RootOperation = rootOp;
                    FactoryDocument.ConnectionController.Show(opInstance == opInstances.ElementAt(0));
                }
            }

            // Resets the flag raised during collection; when no chain operation was selected, it
            // was never raised.
            if (opInstances.Count > 0)
                FactoryDocument.ConnectionController.IsInNodeSelection = false;
            doc.Editor.UpdateScreen();
        }

        /// <summary>
        /// Copy, edit and the base add command are switched off for operation nodes; appending is
        /// offered through the separate append item, which calls Add.
        /// </summary>
        protected override bool EnableCopyContextMenuCommand()
        {
            return false;
        }

        protected override bool EnableEditContextMenuCommand()
        {
            return false;
        }

        protected override bool EnableAddContextMenuCommand()
        {
            return false;
        }
        /// <summary>
        /// Selection is read from the Processes tab's browser model, which is null if that model is
        /// of another type.
        /// </summary>
        protected override FactoryDocumentBrowserViewModel FactoryDocumentBrowserViewModel => FactoryDocument.GetBrowserViewModel(ResourceBrowserPalette.ResourceBrowserTab.Processes) as FactoryDocumentBrowserViewModel;

        /// <summary>
        /// Append station and the analysis item are offered only for operations listed among the
        /// model's root operation instances.
        /// </summary>
        private bool EnableAppendContextMenuCommand()
        {
            return FactoryDocument.ResourceService.FactoryModel.ModelsContainer.RootOperationInstances.Contains(OperationInstance);
        }

        /// <summary>
        /// Redefine path is offered only for a non-root operation that is the single selected node
        /// and has a next connection with an end operation; with two nodes selected, the item is
        /// hidden even if both qualify.
        /// </summary>
        private bool EnableRedefinePathContextMenuCommand()
        {
            if (FactoryDocument.ResourceService.FactoryModel.ModelsContainer.RootOperationInstances.Contains(OperationInstance))
            {
                return false;
            }

            var selectedNodes = FactoryDocument.GetBrowserViewModel(ResourceBrowserPalette.ResourceBrowserTab.Processes).SelectedNodes;

            if (selectedNodes.Count != 1)
            {
                return false;
            }

            if (selectedNodes.Single() != this)
            {
                return false;
            }

            if (OperationInstance.NextOperation == null || OperationInstance.NextOperation.EndOperationInstance == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// These actions do not edit the model directly; each one sends a named command to the
        /// document with the Ensure option.
        /// </summary>
        protected override void Add()
        {
            FactoryDocument.SendCommandToExecute("_FACT_DefineOperation", SendCommandOptions.Ensure);
        }

        public void IncludeInAnalysis()
        {
            FactoryDocument.SendCommandToExecute("_FACT_IncludeInAnalysis", SendCommandOptions.Ensure);
        }

        /// <summary>
        /// Unlike the other actions, delete locks the native document while the command request is
        /// sent.
        /// </summary>
        protected override void Delete()
        {
            using (FactoryDocument.NativeDocument.LockDocument("FACT_Delete"))
            {
                FactoryDocument.SendCommandToExecute("_FACT_DeleteOperation", SendCommandOptions.Ensure);
            }
        }

        void RedefinePath()
        {
            FactoryDocument.SendCommandToExecute("_Fact_RedefinePath", SendCommandOptions.Ensure);
        }

        /// <summary>
        /// Traverse the next operation and add all resource instances to List
        /// </summary>
        /// <param name="operationInstance"></param>
        /// <returns></returns>
        private IEnumerable<ResourceInstance> GetNextOperationResources(OperationInstance operationInstance)
        {
            // Follows NextOperation links recursively, adding each end operation's primary
            // resource before those further down. The result is therefore ordered along the chain
            // and is empty when there is no next connection, and the recursion depth equals the
            // remaining chain length.
            List<ResourceInstance> resourceInstances = new List<ResourceInstance>();
            var nextConnection = operationInstance.NextOperation;
            if (nextConnection != null && nextConnection.EndOperationInstance != null)
            {
                OperationInstance endOp = nextConnection.EndOperationInstance;
                if (endOp.PrimaryResourceInstance != null)
                {
                    resourceInstances.Add(endOp.PrimaryResourceInstance);
                }
                var nextResources = GetNextOperationResources(endOp);
                resourceInstances.AddRange(nextResources);
            }
            return resourceInstances;
        }
    }
}
