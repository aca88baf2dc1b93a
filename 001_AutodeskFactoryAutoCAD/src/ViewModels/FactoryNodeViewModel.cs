/*
 * Base for factory browser tree nodes. Each node is wired to the model's rename events, a
 * palette-activation message and its own PropertyChanged, and a committed name edit becomes a
 * DisplayName write plus an undo record on the owning FactoryDocumentBrowserViewModel. Renames
 * made elsewhere come back through OnFactoryObjectRenamed, and a name equality check stops that
 * echo from writing again. Clicks update the selection of the active tab's browser and raise
 * static events shared by all nodes. Context menus are assembled from virtual Add, Copy, Edit,
 * Rename and Delete hooks, each gated by its Enable method.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Properties;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    /// <summary>
    /// Carries the node's factory object; it is null when the node's data is not a FactoryObject,
    /// because callers pass DataObject as FactoryObject.
    /// </summary>
    public class FactoryNodeSelectedEventArgs : EventArgs
    {
        public FactoryObject SelectedFactoryObj { get; private set; }
        internal FactoryNodeSelectedEventArgs(FactoryObject factoryObj)
        {
            SelectedFactoryObj = factoryObj;
        }
    }

    internal abstract class FactoryNodeViewModel : BrowserNodeViewModel
    {
        public FactoryDocument FactoryDocument { get; private set; }

        #region Event Handling
        /// <summary>
        /// Static: a subscriber receives events from every node in every document, with the node as
        /// sender.
        /// </summary>
        public static event EventHandler<FactoryNodeSelectedEventArgs> FactoryObjectSelected;

        public static void OnFactoryObjectSelected(object sender, FactoryObject factoryObj)
        {
            if (FactoryObjectSelected != null)
            {
                FactoryObjectSelected(sender, new FactoryNodeSelectedEventArgs(factoryObj));
            }
        }

        public static event EventHandler<FactoryNodeSelectedEventArgs> FactoryObjectUnselected;
        public static void OnFactoryObjectUnselected(object sender, FactoryObject factoryObj)
        {
            if (FactoryObjectUnselected != null)
            {
                FactoryObjectUnselected(sender, new FactoryNodeSelectedEventArgs(factoryObj));
            }
        }

        #region Detect Factory Object Selected
        /// <summary>
        /// Raised only from SelectedItemChanged; the private raiser keeps other classes from firing
        /// it.
        /// </summary>
        public static event EventHandler<FactoryNodeSelectedEventArgs> SelectedNodeChanged;

        private static void OnSelectedNodeChanged(object sender, FactoryObject factoryObj)
        {
            if (SelectedNodeChanged != null)
            {
                SelectedNodeChanged(sender, new FactoryNodeSelectedEventArgs(factoryObj));
            }
        }
        #endregion Detect Factory Object Selected

        #endregion Event Handling

        /// <summary>
        /// The base command hooks do nothing, so a menu item whose hook is not overridden has no
        /// effect.
        /// </summary>
        virtual protected void Add()
        {
            return;
        }

        virtual protected void Copy()
        {
            return;
        }

        virtual protected void Edit()
        {
            return;
        }

        virtual protected void Delete()
        {
            return;
        }

        virtual protected bool CanDelete()
        {
            return true;
        }

        virtual protected string DeleteToolTip()
        {
            return string.Empty;
        }

        /// <summary>
        /// Only enters inline edit mode; the name is written only by a Name change that arrives
        /// while NameEditMode is off (see propertyChanged).
        /// </summary>
        virtual protected void Rename()
        {
            NameEditMode = true;
        }

        virtual protected bool EnableAddContextMenuCommand()
        {
            return true;
        }

        virtual protected bool EnableCopyContextMenuCommand()
        {
            return true;
        }

        virtual protected bool EnableEditContextMenuCommand()
        {
            return true;
        }

        virtual protected bool EnableDeleteContextMenuCommand()
        {
            return true;
        }

        virtual protected bool EnableRenameContextMenuCommand()
        {
            return true;
        }

        /// <summary>
        /// The base getter throws InvalidOperationException, so any node whose rename reaches
        /// RecordChangeForUndo_Name needs an override; the null-conditional there covers only
        /// overrides that return null.
        /// </summary>
        virtual protected FactoryDocumentBrowserViewModel FactoryDocumentBrowserViewModel
        {
            get
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The previous name is what gets stored, so replaying the entry sets the node back to it.
        /// </summary>
        private void RecordChangeForUndo_Name(FactoryObject factoryObject, string name)
        {
            FactoryDocumentBrowserViewModel vm = FactoryDocumentBrowserViewModel;
            vm?.RecordChangeForUndo(ModifyCode.Edit, factoryObject, name);
        }
        /// <summary>
        /// Because RemoveEventHandlers does not unregister from the messenger, clearing this flag
        /// is also what makes FactoryPaletteActivated ignore later messages.
        /// </summary>
        private bool m_factoryPaletteActivatedHooked = false; // Register only once
        /// <summary>
        /// Drops this node's rename subscription and lets subclasses drop theirs through
        /// ChildRemoveEventHandlers, then repeats this for every child that is a
        /// FactoryNodeViewModel.
        /// </summary>
        public void UnHookFactoryEvent()
        {
            FactoryDocument.ResourceService.FactoryModel.ModelsContainer.FactoryObjectRenamed -= ModelsContainer_FactoryObjectRenamed;
            // Unregister for handling children events
            ChildRemoveEventHandlers();
            foreach (BrowserNodeViewModel child in Children)
            {
                FactoryNodeViewModel currentChild = child as FactoryNodeViewModel;
                if (currentChild != null)
                {
                    currentChild.UnHookFactoryEvent();
                }
            }
        }

        /// <summary>
        /// AddEventHandlers dereferences doc.ResourceService here, so doc must not be null.
        /// </summary>
        protected FactoryNodeViewModel(object value, BrowserNodeViewModel parent, FactoryDocument doc)
            : base(parent, value)
        {
            FactoryDocument = doc;

            NameEditable = true;
            // Default behavior : all nodes are expanded when creation
            IsExpanded = true;
            // Register Event
            AddEventHandlers();
        }

        /// <summary>
        /// Every node hears renames of every object in the models container; only the node whose
        /// DataObject equals the renamed object updates, and only if the text differs. The
        /// resulting Name change reaches propertyChanged_Name, which finds DisplayName already
        /// equal and stops.
        /// </summary>
        virtual protected void OnFactoryObjectRenamed(object sender, ObjectModifiedEventArgs<FactoryObject> e)
        {
            FactoryObject node = e.ObjectModified;
            if (node == null)
            {
                return;
            }

            // Update name
            if (DataObject.Equals(node) && Name != node.DisplayName)
            {
                Name = node.DisplayName;
            }
        }
        private void ModelsContainer_FactoryObjectRenamed(object sender, ObjectModifiedEventArgs<FactoryObject> e)
        {
            OnFactoryObjectRenamed(sender, e);
        }
        private void AddEventHandlers()
        {
            if (m_factoryPaletteActivatedHooked)
            {
                return;
            }

            PropertyChanged += FactoryNodeViewModel_PropertyChanged;
            FactoryCore.Messenger.Register<PaletteActivatedEventArgs>("FactoryPaletteActivated", FactoryPaletteActivated);
            m_factoryPaletteActivatedHooked = true;

            FactoryDocument.ResourceService.FactoryModel.ModelsContainer.FactoryObjectRenamed += ModelsContainer_FactoryObjectRenamed;
        }
        /// <summary>
        /// AddEventHandlers re-subscribes everything if OnRemoved had cleared the flag; the named
        /// PropertyChanged handler is then swapped for a lambda that carries the browser view
        /// model.
        /// </summary>
        internal void OnAdded(FactoryDocumentBrowserViewModel factoryDocViewModel)
        {
            AddEventHandlers();
            PropertyChanged -= FactoryNodeViewModel_PropertyChanged;
            PropertyChanged += (sender, e) => propertyChanged(factoryDocViewModel, sender, e);
        }
        internal void OnRemoved(FactoryDocumentBrowserViewModel factoryDocViewModel)
        {
            RemoveEventHandlers();
        }

        /// <summary>
        /// Only the named PropertyChanged handler is detached here; the messenger registration
        /// stays in place and is muted by clearing the flag.
        /// </summary>
        private void RemoveEventHandlers()
        {
            UnHookFactoryEvent();
            PropertyChanged -= FactoryNodeViewModel_PropertyChanged;
            m_factoryPaletteActivatedHooked = false;
        }

        internal void OnDeleteKeyPressed()
        {
            Delete();
        }
        virtual protected void ChildRemoveEventHandlers()
        {
        }
        private void FactoryNodeViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            propertyChanged(null, sender, e);

        }
        /// <summary>
        /// Acts only on this node's own Name changes and not during inline editing, so intermediate
        /// text is never written; data that is not a FactoryObject is ignored.
        /// </summary>
        private void propertyChanged(FactoryDocumentBrowserViewModel factoryDocViewModel, object sender, PropertyChangedEventArgs e)
        {
            if (sender != this || e.PropertyName != nameof(Name))
            {
                return;
            }

            if (NameEditMode)
            {
                return;
            }

            FactoryObject factoryObject = DataObject as FactoryObject;
            if (factoryObject == null)
            {
                return;
            }

            propertyChanged_Name(factoryObject);
        }
        private void propertyChanged_Name(FactoryObject factoryObject)
        {
            // Equal names end here, which also absorbs the echoes from OnFactoryObjectRenamed and
            // from the invalid-name revert below.
            string previousName = factoryObject.DisplayName;
            if (previousName == Name)
            {
                return;
            }
            if (!Autodesk.Factory.AutoCAD.Runtime.Utilities.ResourceUtilities.IsValidName(Name))
            {
                // Reverting Name raises PropertyChanged again, which returns at the equality check
                // above.
                Name = previousName;

                return;
            }

            // Example: renaming A to B sets DisplayName to B under a document lock and, outside
            // undo and redo, records an Edit entry holding A. Replaying it calls ApplyEdit, which
            // sets Name back to A and runs this path again, recording nothing while
            // UndoCommandActive is set.
            var lockDocument = FactoryDocument.NativeDocument.LockDocument("FACT_propertyChanged_Name");
            using (lockDocument)
            {
                factoryObject.DisplayName = Name;

                if (!FactoryDocument.UndoCommandActive && !FactoryDocument.RedoCommandActive)
                {
                    RecordChangeForUndo_Name(factoryObject, previousName);
                }
            }
        }

        /// <summary>
        /// Activating the palette cancels an inline edit. Name is restored from DisplayName while
        /// NameEditMode is still true, so propertyChanged skips it and nothing is written; only
        /// then is edit mode turned off.
        /// </summary>
        private void FactoryPaletteActivated(PaletteActivatedEventArgs e)
        {
            if (!m_factoryPaletteActivatedHooked)
            {
                return;
            }

            if (!NameEditable)
            {
                return;
            }

            if (NameEditMode)
            {
                string name = ((FactoryObject)DataObject).DisplayName;

                Name = name;
                NameEditMode = false;
                return;
            }
        }
        protected override void AddContextMenuItems(ContextMenuItemCollection items)
        {
            // Base items come first, then Add, Copy, Edit, Rename and Delete in that order, each
            // only if its Enable hook returns true; Delete also uses CanDelete as its can-execute
            // test and DeleteToolTip as its tooltip.
            base.AddContextMenuItems(items);

            if (EnableAddContextMenuCommand())
            {
                items.Add(Resource.IDS_FACTORY_CONTEXTMENU_ADD, new RelayCommand(Add));
            }

            if (EnableCopyContextMenuCommand())
            {
                items.Add(Resource.IDS_FACTORY_CONTEXTMENU_COPY, new RelayCommand(Copy));
            }

            if (EnableEditContextMenuCommand())
            {
                items.Add(Resource.IDS_FACTORY_CONTEXTMENU_EDIT, new RelayCommand(Edit));
            }

            if (EnableRenameContextMenuCommand())
            {
                items.Add(Resource.IDS_FACTORY_CONTEXTMENU_RENAME, new RelayCommand(Rename));
            }

            if (EnableDeleteContextMenuCommand())
            {
                items.Add(Resource.IDS_FACTORY_CONTEXTMENU_DELETE, new RelayCommand(Delete, CanDelete), DeleteToolTip(), true);
            }
        }

        public override void NodeUnselected()
        {
            Editor ed = FactoryDocument.NativeDocument.Editor;
            // An empty array clears the editor's implied selection; the screen is then updated and
            // the unselected event fires.
            ed.SetImpliedSelection(new ObjectId[0]);
            ed.UpdateScreen();
            FactoryObject data = DataObject as FactoryObject;
            OnFactoryObjectUnselected(this, data);
        }

        public override void SelectedItemChanged()
        {
            FactoryObject data = DataObject as FactoryObject;
            OnSelectedNodeChanged(this, data);
        }

        protected void ShowProperty()
        {
            FactoryDocument.SendCommandToExecute("_FACT_Properties", SendCommandOptions.ForceExecution | SendCommandOptions.Synchronous);
        }

        protected bool IsCtrlPressed
        {
            // Only the left Ctrl key is checked; a pressed right Ctrl counts as not pressed.
            get { return Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl); }
        }

        /// <summary>
        /// Works on the browser view model of the palette's active tab. A plain click adds this
        /// node with the flag true, and a Ctrl-click adds it with false if it is not yet selected.
        /// A Ctrl-click on a selected node removes it, so Ctrl toggles membership.
        /// </summary>
        public override void NodeSelected()
        {
            ResourceBrowserPalette paletteSet = PaletteContainer.GetPaletteSet<ResourceBrowserPalette>();
            BrowserViewModel browserViewModel = FactoryDocument.GetBrowserViewModel(paletteSet.CurrentActiveTab);
            System.Collections.Generic.ICollection<BrowserNodeViewModel> selectedFactoryNodes = browserViewModel.SelectedNodes;
            if (!IsCtrlPressed)
            {
                browserViewModel.AddSelectedNode(this, true);
            }
            else if (!selectedFactoryNodes.Contains(this))
            {
                browserViewModel.AddSelectedNode(this, false);
            }
            else
            {
                browserViewModel.RemoveSelectedNode(this);
            }
        }

        /// <summary>
        /// A right-click on an unselected node selects it with the flag true and raises
        /// FactoryObjectSelected; on a node that is already selected, the selection is kept and
        /// only LastSelectedItem moves.
        /// </summary>
        public override void RMBNodeSelected()
        {
            ResourceBrowserPalette paletteSet = PaletteContainer.GetPaletteSet<ResourceBrowserPalette>();
            BrowserViewModel browserViewModel = FactoryDocument.GetBrowserViewModel(paletteSet.CurrentActiveTab);
            System.Collections.Generic.ICollection<BrowserNodeViewModel> selectedFactoryNodes = browserViewModel.SelectedNodes;
            if (!selectedFactoryNodes.Contains(this))
            {
                browserViewModel.AddSelectedNode(this, true);
                OnFactoryObjectSelected(this, DataObject as FactoryObject);
            }
            else
            {
                browserViewModel.LastSelectedItem = this;
            }
        }

        #region ContextMenusForMultiSelection
        private ObservableCollection<ContextMenuViewModel> m_browserNodeContextMenusMulti = null;

        /// <summary>
        /// Built on first access and cached, so EnableDeleteContextMenuCommand is evaluated once
        /// per node; CanDelete is still checked each time as the command's can-execute test.
        /// </summary>
        public ObservableCollection<ContextMenuViewModel> ContextMenusForMultiSelection
        {
            get
            {
                if (m_browserNodeContextMenusMulti == null)
                {
                    m_browserNodeContextMenusMulti = BuildContextMenusForMultiSelection();
                }
                return m_browserNodeContextMenusMulti;
            }
        }

        /// <summary>
        /// The multi-selection menu holds at most the Delete item.
        /// </summary>
        private ContextMenuItemCollection BuildContextMenusForMultiSelection()
        {
            ContextMenuItemCollection retCollection = new ContextMenuItemCollection();
            if ((EnableDeleteContextMenuCommand()))
            {
                retCollection.Add(Resource.IDS_FACTORY_CONTEXTMENU_DELETE, new RelayCommand(Delete, CanDelete), DeleteToolTip());
            }

            return retCollection;
        }
        #endregion
    }
}
