/*
 * Builds and maintains the Processes browser tree. Each root operation instance becomes a
 * top-level node, and its children are the flat chain of operations reached from its
 * RootOperationInstance through successive NextOperation connections. LoadTree_ builds the tree
 * inside a database transaction. Advise then subscribes handlers to model container events that
 * add, rename, reorder or remove nodes as the model changes, and UnAdvise removes the same
 * handlers. Drag and drop is split across three browser events that share m_draggedItem and
 * m_targetItem: start records the dragged node, drag-over validates and records the target, and
 * when the blocking drag returns the child is repositioned in the model.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Core.Events;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Properties;
using Resource = Autodesk.Factory.Core.Properties.Resource;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    internal sealed class ProcessBrowserViewModel : FactoryDocumentBrowserViewModel
    {
        /// <summary>
        /// Set when a drag starts on an operation node and cleared after a successful move; the
        /// drag-over handler does nothing while it is null.
        /// </summary>
        private OperationNodeViewModel m_draggedItem;
        /// <summary>
        /// Last target accepted by IsValidDropTarget during drag-over. It is reset to null when the
        /// pointer leaves or hovers over an invalid node, so a drop there moves nothing.
        /// </summary>
        private OperationNodeViewModel m_targetItem;

        /// <summary>
        /// Builds the tree at once, then turns on the context menu and the drop support that every
        /// drag handler checks through AllowDrop.
        /// </summary>
        public ProcessBrowserViewModel(Document acadDoc)
            : base(acadDoc)
        {
            RefreshTree();
            BrowserContextMenuVisibility = true;
            AllowDrop = true;
        }

        /// <summary>
        /// Adds the create entry to the base menu; the entry is enabled by CanAdd and runs Add.
        /// </summary>
        protected override void AddContextMenuItems(ContextMenuItemCollection items)
        {
            base.AddContextMenuItems(items);
            items.Add(Resource.IDS_FACTORY_CONTEXTMENU_CREATE, new RelayCommand(Add, CanAdd), string.Empty);
        }

        private void Add()
        {
            // Runs routing creation through the AutoCAD command queue, cancelling any running
            // command and leaving focus in the drawing.
            NativeDocument.SendCommandToExecute("_FACT_CREATEROUTING", SendCommandOptions.KeepFocusOnAcad | SendCommandOptions.CancelPreviousCommand);
        }

        private bool CanAdd()
        {
            // The create entry stays disabled until the document has both stations and products.
            return FactoryDocument != null && FactoryDocument.HasStations() && FactoryDocument.HasProducts();

        }

        /// <summary>
        /// Forgets the recorded target when the pointer leaves, so releasing outside a valid node
        /// leaves the model unchanged.
        /// </summary>
        private void BrowserEvents_OnBrowserDragLeave(object sender, BrowserDragDropEventArgs e)
        {
            if (!AllowDrop)
            {
                return;
            }
            if (m_targetItem != null)
            {
                m_targetItem = null;
            }
        }

        private void BrowserEvents_OnBrowserDragOver(object sender, BrowserDragDropEventArgs e)
        {
            if (!AllowDrop)
            {
                return;
            }
            if (m_draggedItem == null)
            {
                return;
            }

            // Only operation nodes can receive a drop; any other target leaves the effects and the
            // recorded target as they were.
            var targetNode = e.DragDropTarget as OperationNodeViewModel;
            if (targetNode == null)
            {
                return;
            }
            // Move is shown as allowed only on a sibling or on the parent of the dragged child;
            // for any other operation node the recorded target is cleared.
            if (IsValidDropTarget(m_draggedItem, targetNode))
            {
                e.DragDropEffects = DragDropEffects.Move;
                m_targetItem = targetNode;
            }
            else
            {
                e.DragDropEffects = DragDropEffects.None;
                m_targetItem = null;

            }
        }
        /// <summary>
        /// Starts a WPF drag only when the dragged object is an operation node, then applies the
        /// move once the drag returns.
        /// </summary>
        private void BrowserEvents_OnBrowserStartDragDrop(object sender, BrowserStartDragDropEventArgs e)
        {
            if (!AllowDrop)
            {
                return;
            }
            m_draggedItem = e.DragDropObject as OperationNodeViewModel;
            if (m_draggedItem == null)
            {
                return;
            }
            // DoDragDrop blocks until the drop ends, and while it runs the drag-over handler fills
            // m_targetItem; result tells whether a move was accepted.
            DragDropEffects result = DragDrop.DoDragDrop(e.DragDropDataSource, m_draggedItem, DragDropEffects.Move);
            // The model edit runs under a document lock and inside a transaction, and the
            // transaction is committed even when nothing was moved.
            using(NativeDocument.LockDocument("FACT_BrowserEvents_OnBrowserStartDragDrop")) 
            using(var trans = NativeDocument.Database.TransactionManager.StartTransaction())        
            {
                if (result == DragDropEffects.Move && m_targetItem != null)
                {
                    var opInstance = m_draggedItem.OperationInstance; 
                    OperationInstance toInstance = m_targetItem.OperationInstance;
                    // Dropping on the parent node passes null as the reference operation, while
                    // dropping on a sibling passes that sibling; this handler does not touch the
                    // tree nodes itself.
                    if (opInstance.ParentOperationInstance.Equals(toInstance))
                    {
                        OperationUtils.RepositionChildOperation(opInstance.ParentOperationInstance, opInstance, null);
                    }
                    else
                    {
                        OperationUtils.RepositionChildOperation(opInstance.ParentOperationInstance, opInstance, toInstance);
                    }
                    // Both fields are cleared only after a move; a cancelled drag leaves them set
                    // until the next start or leave event.
                    m_draggedItem = null;
                    m_targetItem = null;
                }

                trans.Commit();
            }
        }

        /// <summary>
        /// Handles edits of single operation instances. A root operation gets its secondary name
        /// refreshed from its input part; a chained child is either moved to follow its new
        /// previous operation or added under its root when no node shows it yet.
        /// </summary>
        private void ModelsContainer_OperationInstanceModified(object sender, ObjectModifiedEventArgs<OperationInstance> e)
        {
            OperationInstance parentInstance = e.ObjectModified.ParentOperationInstance;
            if (parentInstance == null)
            {

                // check new added or modified
                var pNode = GetNodeByTag(RootNodes, e.ObjectModified) as OperationNodeViewModel;
                if (pNode == null)
                {
                    return;
                }

                var pInst = e.ObjectModified.InputPart.Part;
                // The format receives an empty string and the input part's display name.
                var secondaryName = string.Format(CultureInfo.CurrentCulture,
                    Autodesk.Factory.AutoCAD.Addin.Properties.Resources.OperationTreeNameFormat,
                    string.Empty, pInst.DisplayName
                    );

                pNode.SecondaryName = secondaryName;
                return;
            }

            // Children without a primary resource are ignored by this handler.
            if (e.ObjectModified.PrimaryResourceInstance == null)
            {
                return;
            }

            {
                bool found = false;

                OperationNodeViewModel pNode = null;

                // check new added or modified
                foreach (var node in RootNodes)
                {
                    // Only root nodes are searched for the parent, since the tree has just two
                    // levels.
                    if (node.DataObject.Equals(parentInstance))
                    {
                        pNode = node as OperationNodeViewModel;
                        break;
                    }
                }

                if (pNode == null)
                {
                    return;
                }


                // The change is recorded for undo before any tree update, including the
                // repositioned case that returns early.
                RecordChangeForUndo(e.ChangeCode);
                if (e.ChangeCode == ModifyCode.Repositioned)
                {
                    // Here the previous operation is read from the connection's start, and the node
                    // is inserted just after the previous node, as in ProcessReposition.
                    var previousOp = e.ObjectModified.PreviousOperation?.StartOperationInstance;
                    // The previous operation is the start of the PreviousOperation connection; a
                    // null connection gives a null previousOp, no match, and so a move to the
                    // front.
                    var prevNode = pNode.Children.FirstOrDefault(o => o.DataObject.Equals(previousOp)) as OperationNodeViewModel;
                    var thisNode = pNode.Children.FirstOrDefault(o => o.DataObject.Equals(e.ObjectModified)) as OperationNodeViewModel;
                    // The node is removed before the index is taken: with children A, B, C and C
                    // now following A, removing C leaves A, B, A is at 0, and C is inserted at 1,
                    // giving A, C, B.
                    pNode.Children.Remove(thisNode);
                    if (prevNode == null)
                    {
                        // move to first
                        pNode.Children.Insert(0, thisNode);
                    }
                    else
                    {
                        var previousIndex = pNode.Children.IndexOf(prevNode);
                        pNode.Children.Insert(previousIndex + 1, thisNode);
                    }
                    return;
                }

                // Any other change counts as an add only when no child already wraps this
                // instance, so repeated modifications do not duplicate nodes.
                foreach (var node in pNode.Children)
                {
                    if (node.DataObject.Equals(e.ObjectModified))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    var opNode = new OperationNodeViewModel(e.ObjectModified, pNode, FactoryDocument)
                    {
                        NameEditable = true
                    };
                    opNode.Name = e.ObjectModified.DisplayName;

                    // The secondary name shows the primary resource's display name, read through
                    // Use.
                    opNode.SecondaryName =
                    string.Format(CultureInfo.CurrentCulture, Autodesk.Factory.AutoCAD.Addin.Properties.Resources.OperationTreeNameFormat, string.Empty,
                        e.ObjectModified.PrimaryResource.Use(r => r.DisplayName)
                        );
                
                    // The new node is appended after the existing children.
                    pNode.Children.Add(opNode);
                }
            }
        }

        /// <summary>
        /// Root nodes added while the document is open get an editable name but no secondary name,
        /// unlike those built by LoadTree_.
        /// </summary>
        private void AddRootOperation(OperationInstance operationInstance)
        {
            var opNode = new OperationNodeViewModel(operationInstance, null, FactoryDocument)
            {
                NameEditable = true,
                Name = operationInstance.DisplayName
            };
            AddRootNode(opNode);
        }

        /// <summary>
        /// Only instances without a parent operation become root nodes; a child operation is not
        /// added here.
        /// </summary>
        private void AddRootNode(ModifyCode changeCode, OperationInstance operationInstance)
        {
            if (operationInstance.ParentOperationInstance == null)
            {
                AddRootOperation(operationInstance);
            }
        }


        /// <summary>
        /// Searches the root nodes first and then each root's children for the node wrapping the
        /// instance about to be deleted.
        /// </summary>
        private void ProcessDeleting(object sender, ObjectContainerModifiedEventArgs<OperationInstance> e)
        {
            OperationNodeViewModel nodeToDelete = null;
            foreach (var node in RootNodes)
            {
                if (node.DataObject.Equals(e.ObjectModified))
                {
                    // A root goes through DeleteRootNode; a child is deselected before it is
                    // removed, and the inner loop breaks right after the removal so it does not
                    // keep enumerating the changed collection.
                    DeleteRootNode(e.ObjectModified);
                    nodeToDelete = node as OperationNodeViewModel;
                    break;
                }
                else
                {
                    // find child
                    foreach (var childNode in node.Children)
                    {
                        if (childNode.DataObject.Equals(e.ObjectModified))
                        {
                            childNode.IsSelected = false;
                            node.Children.Remove(childNode);
                            nodeToDelete = childNode as OperationNodeViewModel;
                            break;
                        }
                    }
                }
            }
            // Once a node is removed, selection in the Processes tab is cleared and the node's
            // event hooks are released, so it no longer reacts to the model.
            if (nodeToDelete != null)
            {
                FactoryDocument.ClearBrowserViewModelSelectedNodes(ResourceBrowserPalette.ResourceBrowserTab.Processes);
                nodeToDelete.UnHookFactoryEvent();
            }
        }

        /// <summary>
        /// Moves a child node to sit right after the node of its previous operation, or to the
        /// front when it has none; root operations are never reordered.
        /// </summary>
        private void ProcessReposition(object sender, ObjectContainerModifiedEventArgs<OperationInstance> e)
        {
            var parent = e.ObjectModified.ParentOperationInstance;
            if (parent == null)
            {
                return;
            }
            OperationNodeViewModel pNode = null;
            foreach (var node in RootNodes)
            {
                if (node.DataObject.Equals(parent))
                {
                    pNode = node as OperationNodeViewModel;
                    break;
                }
            }
            if (pNode == null)
            {
                return;
            }

            using (var t = NativeDocument.Database.TransactionManager.StartTransaction())
            {
                var node = pNode.Children.FirstOrDefault(o => o.DataObject.Equals(e.ObjectModified)) as OperationNodeViewModel;
                pNode.Children.Remove(node);
                if (e.ObjectModified.PreviousOperation == null)
                {
                    // move to first
                    pNode.Children.Insert(0, node);
                }
                else
                {
                    // If no child matches the previous operation, IndexOf returns -1 and the node
                    // is inserted at index 0.
                    var previousOp = e.ObjectModified.PreviousOperation.StartOperationInstance;
                    var prevNode = pNode.Children.FirstOrDefault(o => o.DataObject.Equals(previousOp)) as OperationNodeViewModel;
                    var previousIndex = pNode.Children.IndexOf(prevNode);
                    pNode.Children.Insert(previousIndex + 1, node);
                }
            }
        }

        private void ProcessDeleted(object sender, ObjectContainerModifiedEventArgs<OperationInstance> e)
        {
        }

        /// <summary>
        /// Records every container change for undo, then dispatches by change code; other codes are
        /// only recorded.
        /// </summary>
        private void ModelsContainer_OperationInstanceContainerModified(object sender, ObjectContainerModifiedEventArgs<OperationInstance> e)
        {
            RecordChangeForUndo(e.ChangeCode);

            // Created and Posted both go to AddRootNode, which ignores operations that have a
            // parent.
            if (e.ChangeCode == ModifyCode.Created || e.ChangeCode == ModifyCode.Posted)
            {
                // For AddChildOperation, check if need to add into root
                AddRootNode(e.ChangeCode, e.ObjectModified);
            }
            else if (e.ChangeCode == ModifyCode.Deleting)
            {
                ProcessDeleting(sender, e);
            }
            else if (e.ChangeCode == ModifyCode.Repositioned)
            {
                ProcessReposition(sender, e);
            }
            else if (e.ChangeCode == ModifyCode.Deleted)
            {
                ProcessDeleted(sender, e);
            }
        }

        /// <summary>
        /// Builds one root node per root operation, with its input part as secondary name, then
        /// appends its chain of child operations. With no document attached the tree stays empty.
        /// </summary>
        private void LoadTree_()
        {
            if (FactoryDocument == null)
            {
                return;
            }
            using (var t = FactoryDocument.NativeDocument.Database.TransactionManager.StartTransaction())
            {
                var modelsContainer = FactoryDocument.ResourceService.FactoryModel.ModelsContainer;
                var engine = FactoryDocument.Database.AnalysisEngine;
                foreach (var op in modelsContainer.RootOperationInstances)
                {
                    // Root nodes are not made name-editable here, unlike their children.
                    var opNode = new OperationNodeViewModel(op, null, FactoryDocument)
                    {
                        Name = op.DisplayName
                    };

                    var secondaryName =                     
                    string.Format(CultureInfo.CurrentCulture, Autodesk.Factory.AutoCAD.Addin.Properties.Resources.OperationTreeNameFormat, string.Empty,
                        op.InputPart.Part.DisplayName
                        );
                    
                    opNode.SecondaryName = secondaryName;
                    AddRootNode(opNode);
                    // A root is shown bold when optimization is active and the analysis engine
                    // holds a job for its ObjectId.
                    if (FactoryDocument.Database.IsOptimizationActive && 
                        engine.Jobs.Contains(op.ObjectId))
                    {
                        opNode.IsFontWeightBold = true;
                    }
                    var opInstanceChild = op.RootOperationInstance;
                    if (opInstanceChild != null)
                    {
                        var node = new OperationNodeViewModel(opInstanceChild, opNode, FactoryDocument)
                        {
                            NameEditable = true
                        };
                        // Without a primary resource the child gets a name but no secondary name.
                        if (opInstanceChild.PrimaryResourceInstance != null)
                        {
                            node.Name = opInstanceChild.DisplayName;
                            node.SecondaryName =
                                string.Format(System.Globalization.CultureInfo.CurrentCulture, Autodesk.Factory.AutoCAD.Addin.Properties.Resources.OperationTreeNameFormat, string.Empty,
                                opInstanceChild.PrimaryResource.Use(r => r.DisplayName)
                                );
                        }
                        else
                        {
                            node.Name = opInstanceChild.DisplayName;
                        }
                        opNode.Children.Add(node);
                        // The rest of the chain is attached under the same root, so all chained
                        // operations end up as siblings.
                        ProcessNextOperations(opInstanceChild, opNode);
                    }
                }
            }
        }

        /// <summary>
        /// Follows NextOperation connections recursively, appending each end operation as a child
        /// of parent, until a connection or its end instance is null. For a chain A, B, C starting
        /// at A, B and then C are appended. Recursion depth grows with chain length.
        /// </summary>
        private void ProcessNextOperations(OperationInstance op, OperationNodeViewModel parent)
        {
            var opConnection = op.NextOperation;
            if (opConnection != null && opConnection.EndOperationInstance != null)
            {
                var node = new OperationNodeViewModel(opConnection.EndOperationInstance, parent, FactoryDocument)
                {
                    NameEditable = true
                };
                if (opConnection.EndOperationInstance.PrimaryResourceInstance != null)
                {     
                    // The name is read from EndOperation through Use, not from the instance's
                    // DisplayName as for the first child.
                    node.Name = opConnection.EndOperation.Use(r => r.DisplayName);
                    node.SecondaryName =
                        string.Format(CultureInfo.CurrentCulture, Autodesk.Factory.AutoCAD.Addin.Properties.Resources.OperationTreeNameFormat, string.Empty,
                        opConnection.EndOperationInstance.PrimaryResource.Use(r => r.DisplayName)
                        );
                }
                else
                {
                    node.Name = opConnection.EndOperation.Use(r => r.DisplayName);
                }
                parent.Children.Add(node);

                ProcessNextOperations(opConnection.EndOperationInstance, parent);
            }
        }

        protected override void LoadTree()
        {
            LoadTree_();
        }

        /// <summary>
        /// Subscribes the model, drag and analysis handlers; each one has a matching removal in
        /// UnAdvise, and neither method subscribes anything without a document.
        /// </summary>
        protected override void Advise()
        {
            base.Advise();
            // at this point, document is close, nothing to advise.
            if (FactoryDocument != null)
            {
                FactoryDocument.ResourceService.FactoryModel.ModelsContainer.OperationInstanceContainerModified += ModelsContainer_OperationInstanceContainerModified;
                FactoryDocument.ResourceService.FactoryModel.ModelsContainer.OperationInstanceModified += ModelsContainer_OperationInstanceModified;
                FactoryCore.ResourceBrowserEvents.BrowserStartDragDrop += BrowserEvents_OnBrowserStartDragDrop;
                FactoryCore.ResourceBrowserEvents.BrowserDragOver += BrowserEvents_OnBrowserDragOver;
                FactoryCore.ResourceBrowserEvents.BrowserDragLeave += BrowserEvents_OnBrowserDragLeave;
                FactoryDocument.ResourceService.FactoryModel.ModelsContainer.ResourceInstanceContainerModified += ModelsContainer_ResourceInstanceContainerModified;
                FactoryDocument.Database.AnalysisEngineActiveChangedEvent += Database_AnalysisEngineActiveChangedEvent;
            }
        }

        protected override void UnAdvise()
        {
            base.UnAdvise();
            if (FactoryDocument != null)
            {
                FactoryDocument.ResourceService.FactoryModel.ModelsContainer.OperationInstanceContainerModified -= ModelsContainer_OperationInstanceContainerModified;
                FactoryDocument.ResourceService.FactoryModel.ModelsContainer.OperationInstanceModified -= ModelsContainer_OperationInstanceModified;
                FactoryCore.ResourceBrowserEvents.BrowserStartDragDrop -= BrowserEvents_OnBrowserStartDragDrop;
                FactoryCore.ResourceBrowserEvents.BrowserDragOver -= BrowserEvents_OnBrowserDragOver;
                FactoryCore.ResourceBrowserEvents.BrowserDragLeave -= BrowserEvents_OnBrowserDragLeave;
                FactoryDocument.ResourceService.FactoryModel.ModelsContainer.ResourceInstanceContainerModified -= ModelsContainer_ResourceInstanceContainerModified;
                FactoryDocument.Database.AnalysisEngineActiveChangedEvent -= Database_AnalysisEngineActiveChangedEvent;
            }
        }

        /// <summary>
        /// Refreshes the context menu whenever the analysis engine's active state changes.
        /// </summary>
        private void Database_AnalysisEngineActiveChangedEvent(object sender, Core.Solvers.ActiveChangeEventArgs e)
        {
            UpdateContextMenu();
        }

        protected override void OnDeleteKeyPressed()
        {
            // The delete key is handled only while the Processes tab is active, and only for the
            // first selected node.
            if (PaletteContainer.GetPaletteSet<ResourceBrowserPalette>().CurrentActiveTab != ResourceBrowserPalette.ResourceBrowserTab.Processes)
            {
                return;
            }
            var node = SelectedNodes.FirstOrDefault() as FactoryNodeViewModel;
            if (node != null)
            {
                node.OnDeleteKeyPressed();
            }
        }

        /// <summary>
        /// Accepts a drop only for a child operation onto another child of the same parent or onto
        /// that parent itself; root operations, drops on self and nodes under other roots are
        /// rejected.
        /// </summary>
        private bool IsValidDropTarget(OperationNodeViewModel draggedItem, OperationNodeViewModel targetToVerify)
        {
            // Sanity check: need both nodes
            if (draggedItem == null || targetToVerify == null)
            {
                return false;
            }
            var sourceNode = draggedItem.OperationInstance;
            var destNode = targetToVerify.OperationInstance;

            var srcNodeParent = sourceNode.ParentOperationInstance;
            if (srcNodeParent == null)
            {
                return false;
            }

            // drop on self
            if (sourceNode.Equals(destNode))
            {
                return false;
            }

            // drop to parent's node need to handle before this.
            if (srcNodeParent.Equals(destNode.ParentOperationInstance) || srcNodeParent.Equals(destNode))
            {
                return true;
            }
            return false; 
        }
        /// <summary>
        /// When a resource instance is deleted, walks every root's chain and removes each child
        /// operation whose primary resource has the same base-point handle in its 2D representation
        /// data as the deleted resource.
        /// </summary>
        private void ModelsContainer_ResourceInstanceContainerModified(object sender, ObjectContainerModifiedEventArgs<ResourceInstance> e)
        {
            if (e.ChangeCode == ModifyCode.Deleted)
            {
                foreach (var opInst in FactoryDocument.ResourceService.FactoryModel.ModelsContainer.RootOperationInstances)
                // find all operation instance use this resource
                {

                    var currInst = opInst.RootOperationInstance;
                    while (currInst != null)
                    {
                        // The next instance is read before any removal, so the walk goes on past
                        // an operation that gets removed.
                        var nextInst = currInst.NextOperation?.EndOperationInstance;
                        if (currInst.PrimaryResourceInstance != null &&
                            Core.DwgResources.ResourceService.GetBasePointHandle(currInst.PrimaryResourceInstance.Representation2DData) ==
                            Core.DwgResources.ResourceService.GetBasePointHandle(e.ObjectModified.Representation2DData))
                        {
                            // operation instance use this resource instance.
                            opInst.RemoveChildOperation(currInst);
                        }
                        currInst = nextInst;
                    }
                }
            }
        }
    }
}
