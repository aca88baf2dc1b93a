/*
 * Backs a drawing's resource browser tree and ties browser edits to AutoCAD undo and redo. The
 * constructor finds or creates an ObjectTree entry in the drawing's named objects dictionary,
 * under a name unique to this instance. The RecordChangeForUndo overloads write into that object
 * inside a transaction, except while an undo or redo is running. ApplyChange maps a stored change
 * code back onto the tree: Create toggles a root node and Edit restores a node name. DwgIn queues
 * a full tree refresh, and root nodes are told when they are added or removed so they can wire or
 * drop their event handlers.
 */
using System;
using System.Windows.Threading;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Core.Data;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    internal abstract class FactoryDocumentBrowserViewModel : BrowserViewModel, IDwgFilerHandler
    {
        /// <summary>
        /// Appending a fresh GUID gives each view model instance its own key in the named objects
        /// dictionary, so two browsers on the same drawing never share one ObjectTree.
        /// </summary>
        private readonly string ResourceBrowserContainerName = "FACT_FactoryBrowser_" + System.Guid.NewGuid().ToString();
        protected readonly FactoryDocument FactoryDocument;
        protected readonly Document NativeDocument;
        /// <summary>
        /// Checked before each recorded change because the object can be erased, in which case a
        /// new tree is created and this id is replaced.
        /// </summary>
        private ObjectId m_objectTreeId;
        /// <summary>
        /// Written into the tree by the code-only RecordChangeForUndo overload; it is reset to 0
        /// whenever the tree is created again.
        /// </summary>
        private int m_undoCount;

        protected FactoryDocumentBrowserViewModel(Document originalDoc)
        {
            if (originalDoc == null)
            {
                throw new System.ArgumentNullException(nameof(originalDoc));
            }

            FactoryDocument = FactoryDocument.Find(originalDoc);
            NativeDocument = originalDoc;
            // Must run after NativeDocument is assigned, because CreateDWGCustomObjectTree reads
            // it.
            CreateDWGCustomObjectTree();
        }

protected override void OnAddRootNode(BrowserNodeViewModel viewModel)
        {
            if (viewModel is FactoryNodeViewModel node)
            {
                node.OnAdded(this);
            }
        }

        protected override void OnRemoveNode(BrowserNodeViewModel viewModel)
        {
            if (viewModel is FactoryNodeViewModel node)
            {
                using (FactoryDocument.NativeDocument.LockDocument(DocumentLockMode.ProtectedAutoWrite, "OnRemoveNode"))
                {
                    node.OnRemoved(this);
                }
            }
        }

        #region Undo/Redo
        /// <summary>
        /// Returns the id of the ObjectTree stored under name, creating and committing a new one
        /// only when the key is missing; an existing entry is returned as is, and handler is not
        /// attached to it.
        /// </summary>
        static private ObjectId CreateObjectTree(IDwgFilerHandler handler, Document document, string name)
        {
            var database = document.Database;
            using (Transaction tx = database.TransactionManager.StartOpenCloseTransaction())
            {
                var namedObjectsDictionary = (DBDictionary)tx.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
               if (!namedObjectsDictionary.Contains(name))
                {
                    // PushDbmod and PopDbmod bracket the insertion, so the document's DBMOD state
                    // is restored after the container is added.
                    document.PushDbmod();

                    // The dictionary was opened for read, so it must be upgraded before SetAt can
                    // add the entry.
                    namedObjectsDictionary.UpgradeOpen();
                    var objectTree = new ObjectTree(handler);
                    namedObjectsDictionary.SetAt(name, objectTree);
                    tx.AddNewlyCreatedDBObject(objectTree, true);
                    tx.Commit();
                    document.PopDbmod();

                    return objectTree.ObjectId;
                }
                else
                {
                    return namedObjectsDictionary.GetAt(name);
                }
            }
        }

        private void CreateDWGCustomObjectTree()
        {
            m_objectTreeId = CreateObjectTree(this, NativeDocument, ResourceBrowserContainerName);
            m_undoCount = 0;
        }

        /// <summary>
        /// Returns at once during undo or redo, so replaying a change records no new one; otherwise
        /// it recreates a null or erased tree and applies the change with the tree opened for write
        /// inside a regular transaction.
        /// </summary>
        private void RecordChangeForUndo(System.Action<ObjectTree> changeAction)
        {
            if (FactoryDocument.UndoCommandActive || FactoryDocument.RedoCommandActive)
            {
                return;
            }

            if (m_objectTreeId.IsNull || m_objectTreeId.IsErased)
            {
                CreateDWGCustomObjectTree();
            }

            using (Transaction tx = m_objectTreeId.Database.TransactionManager.StartTransaction())
            {
                ObjectTree objectTree = (ObjectTree)tx.GetObject(m_objectTreeId, OpenMode.ForWrite);

                changeAction(objectTree);

                tx.Commit();
            }
        }

        internal protected void RecordChangeForUndo(ModifyCode changeCode)
        {
            RecordChangeForUndo(objectTree =>
            {
                // Post-increment: with m_undoCount at 0 the tree receives 0 and the counter
                // becomes 1, and the next call writes 1, so each call stores a different value.
                objectTree.Int32Value = m_undoCount++;
            });
        }

        internal protected void RecordChangeForUndo(ModifyCode changeCode, FactoryObject factoryObject, string value = null)
        {
            RecordChangeForUndo(objectTree =>
            {
                ObjectId id = factoryObject.ObjectId;
                // The code is stored as its int value together with the object's id and value; for
                // renames the value is the previous name, which ApplyEdit later writes back onto
                // the node.
                objectTree.SetChange((int)changeCode, id, value);
            });
        }

        private BrowserNodeViewModel GetNodeByObjectId(ObjectId id)
        {
            // The search starts from RootNodes; data objects that are not FactoryObjects never
            // match.
            return GetNodeByMatch(RootNodes, dataObject =>
            {
                var factoryObj = dataObject as FactoryObject;
                if (factoryObj == null)
                {
                    return false;
                }

                ObjectId nodeId = factoryObj.ObjectId;
                return id == nodeId;
            });
        }

        private void ApplyEdit(ObjectId id, string value)
        {
            BrowserNodeViewModel node = GetNodeByObjectId(id);
            if (node == null)
            {
                return;
            }

            // Unknown ids are ignored; setting Name runs through the node's own PropertyChanged
            // handling.
            node.Name = value;
        }

        protected virtual void AddRootResource(ResourceInstance resourceInstance)
        {
            // pure virtual method impl
        }
        /// <summary>
        /// Works as a toggle: an existing node for id is removed; otherwise the resource instance
        /// with that id is looked up in the models container and added again as a root through
        /// AddRootResource. A missing container or instance leaves the tree unchanged.
        /// </summary>
        private void ApplyCreate(ObjectId id, string value)
        {
            BrowserNodeViewModel node = GetNodeByObjectId(id);
            if (node == null)
            {
                var modelsContainer = id.ResourceService().FactoryModel.ModelsContainer;
                if (modelsContainer != null)
                {
                    var resourceInstance = modelsContainer.FindResourceInstance(id);
                    if (resourceInstance != null)
                    {
                        AddRootResource(resourceInstance);
                    }
                }
            }
            else
            {
                RemoveRootNode(node);
            }
        }

        public void DwgIn(DwgFiler value)
        {
            // The refresh is queued on the current thread's dispatcher at Render priority instead
            // of running while the object is being read.
            Dispatcher.CurrentDispatcher.BeginInvoke(new System.Action(() => RefreshTree()), DispatcherPriority.Render);
        }

        public void ApplyChange(int change, ObjectId id, string value)
        {
            // The selection is cleared first, so a node that ApplyCreate removes is not left
            // selected.
            ClearSelectedNodes();
            ModifyCode modifyCode = (ModifyCode)change;
            switch (modifyCode)
            {
                case ModifyCode.Create:
                    ApplyCreate(id, value);
                    break;
                case ModifyCode.Edit:
                    ApplyEdit(id, value);
                    break;
                default:
                    throw new System.InvalidOperationException(); // it should never happen
            }
        }
        #endregion
    }
}
