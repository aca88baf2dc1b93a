/*
 * Watches selection and rollover in one AutoCAD document and, when a pick or hover touches an
 * entity that belongs to a resource, widens the highlight, selection or tooltip to that whole
 * resource, following the TopDown or BottomUp mode read from application preferences. The
 * constructor attaches editor and document events and a Windows mouse hook, and every handler does
 * nothing unless IsStarted is true. A rollover records the hovered path; a left press sets a flag
 * that lets callback_SelectionAdded either treat the pick as a first click or arm a next-level
 * drill, which the following left release performs unless a drag ended in between. The mouse
 * flags, path arrays and current resource fields are shared between the hook callback and the
 * editor events, so their order of setting and clearing matters. Tooltips come from a separate
 * point monitor that is active only after AddRolloverPointMonitor, and listeners learn of changes
 * through SelectedResourceChanged and SelectedResourcesClear.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.EditorExtension;
using Autodesk.Factory.AutoCAD.Runtime.Preferences;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;

using Autodesk.Factory.Core;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.Linq;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.RealDWG;
using Autodesk.Factory.Models.RealDWG.Core;
using AcGiT = Autodesk.AutoCAD.GraphicsInterface.Transient;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    /// <summary>
    /// Disposing stops tracking, which resets state and uninstalls the hook, then releases the hook
    /// and the rollover point monitor.
    /// </summary>
    public sealed class Selection : IDisposable
    {
        /// <summary>
        /// Ids highlighted by TopDownRollover beyond the editor's own rollover highlight;
        /// RemoveHighlight unhighlights and empties them, and a TopDown first click needs this list
        /// to be non-empty.
        /// </summary>
        readonly System.Collections.Generic.ICollection<ObjectId> m_lastHighlightedEntities = new System.Collections.Generic.List<ObjectId>();
        /// <summary>
        /// Last implied selection seen by callback_ImpliedSelectionChanged, compared by reference
        /// so repeated notifications for the same set are ignored.
        /// </summary>
        SelectionSet m_lastSelectionSet;
        readonly Document m_document;
        /// <summary>
        /// Rollover path recorded at the end of the last handled selection; RemoveHighlight and
        /// ResetStateData null it, so a repeat of the same path is only recognised until the next
        /// highlight change.
        /// </summary>
        ObjectId[] m_lastPathObjIds;
        /// <summary>
        /// Object ids of the most recent rollover's FullSubentityPath, replaced on every started
        /// rollover.
        /// </summary>
        ObjectId[] m_rolloverPathObjIds;
        /// <summary>
        /// Set only by TopDownRollover when the hovered path belongs to a resource, letting the
        /// point monitor reuse m_currentHighlightResource instead of looking it up again.
        /// </summary>
        bool m_toolTipShow;
        /// <summary>
        /// Resources picked by TopDown first clicks; emptied when a selection prompt ends with
        /// nothing selected or when tracking stops.
        /// </summary>
        readonly System.Collections.Generic.ICollection<ResourceInstance> m_selectedResources = new System.Collections.Generic.List<ResourceInstance>();
        /// <summary>
        /// Snapshot of the implied selection taken after each handled SelectionAdded; TopDown
        /// compares the hovered path against it to decide whether a click should drill down.
        /// </summary>
        readonly System.Collections.Generic.List<ObjectId> m_lastSelectionObjIds = new System.Collections.Generic.List<ObjectId>();
        /// <summary>
        /// Set by the hook on left button down and cleared by callback_SelectionAdded, which
        /// ignores additions that were not preceded by a press.
        /// </summary>
        bool m_mouseDown;
        /// <summary>
        /// Armed by callback_SelectionAdded when the current selection is kept; the next left
        /// button up consumes it and runs ClickForNextLevel.
        /// </summary>
        bool m_clickNextLevel;
        /// <summary>
        /// Set by every DraggingEnded and cleared on every left button up, so a drag between press
        /// and release cancels the armed drill.
        /// </summary>
        bool m_isDragEnded;
        /// <summary>
        /// Selection set stored when a drill is armed, handed to ClickForNextLevel on the following
        /// button up.
        /// </summary>
        SelectionSet m_selectionSet;
        /// <summary>
        /// Set by SetSelection whenever it appends an id; while true FirstClickForSelectionAdded
        /// returns immediately, and callback_SelectionAdded resets it after each handled addition.
        /// </summary>
        bool m_selectionChanged;
        ResourceInstance m_currentHighlightResource;
        /// <summary>
        /// Zero means the next non-empty addition is treated as a first click; an empty addition
        /// during a press puts it back to zero.
        /// </summary>
        int m_selectionCount;
        ResourceInstance m_lastSelectedResource;
        /// <summary>
        /// Raw started flag; the IsStarted getter additionally hides it while the editor is
        /// dragging.
        /// </summary>
        bool m_isStarted;

        /// <summary>
        /// Low-level mouse hook whose callback feeds the press and release flags; it is installed
        /// and removed by the IsStarted setter.
        /// </summary>
        readonly LocalWindowsHook m_mouseHook = new LocalWindowsHook(WindowsHookType.MouseHook);

        /// <summary>
        /// Only wires up handlers; nothing reacts until IsStarted is set true. Two separate
        /// handlers are attached to ImpliedSelectionChanged, one trimming the selection snapshot
        /// and one tracking the implied set for the clear event.
        /// </summary>
        public Selection(Document doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            m_document = doc;
            // The point monitor is created here, but its handler is attached only when
            // AddRolloverPointMonitor is called.
            m_rolloverPointMonitor = new EditorRolloverPointMonitor(doc.Editor);
            m_document.ImpliedSelectionChanged += ActiveDocument_ImpliedSelectionChanged;
            m_document.Editor.SelectionAdded += callback_SelectionAdded;
            m_document.Editor.SelectionRemoved += callback_SelectionRemoved;
            m_document.Editor.EnteringQuiescentState += callback_EnteringQuiescentState;
            m_document.Editor.PromptForSelectionEnding += callback_PromptForSelectionEnding;
            m_document.Editor.DraggingEnded += callback_DragEnded;
            m_document.Editor.Rollover += callback_Rollover;
            m_document.ImpliedSelectionChanged += callback_ImpliedSelectionChanged;
            m_mouseHook.HookInvoked += OnMouseHookInvoked;

            m_isInCommand = false;
        }

        public event EventHandler<SelectedResourceChangedEventArgs> SelectedResourceChanged;

        public event EventHandler SelectedResourcesClear;

        public void Dispose()
        {
            // Going through the setter clears tracking state and uninstalls the hook before the
            // hook itself is disposed.
            this.IsStarted = false;
            m_mouseHook.Dispose();
            this.m_rolloverPointMonitor.RolloverPointMonitor -= m_rolloverPointMonitor_RolloverPointMonitor;
            this.m_rolloverPointMonitor.Dispose();
        }

        /// <summary>
        /// Reports false during an editor drag, so every handler ignores events while dragging.
        /// </summary>
        public bool IsStarted
        {
            get
            {
                // A disposed document's Editor is not touched; the raw flag is returned instead.
                if (this.m_document.IsDisposed)
                {
                    return m_isStarted;
                }

                bool isDragging = false;
                // The drag state is read only when this document is the active MDI document; for a
                // background document the raw flag is returned.
                if (this.m_document == Application.DocumentManager.MdiActiveDocument)
                {
                    isDragging = this.m_document.Editor.IsDragging;
                }
                return m_isStarted && !isDragging;
            }
            set
            {
                m_isStarted = value;
                // Setting true uninstalls and reinstalls the hook each time; setting false clears
                // remembered paths, snapshots and resources before removing it.
                if (m_isStarted)
                {
                    m_mouseHook.Uninstall();
                    m_mouseHook.Install();
                }
                else
                {
                    ResetStateData();
                    m_mouseHook.Uninstall();
                }
            }
        }

        /// <summary>
        /// When true, callback_ImpliedSelectionChanged still forgets the highlighted resource on an
        /// empty selection but does not raise SelectedResourcesClear.
        /// </summary>
        public bool IsInCommand
        {
            get { return m_isInCommand; }
            set { m_isInCommand = value; }
        }

        bool m_isInCommand;

        /// <summary>
        /// Forgets snapshots, picked resources and both rollover paths; highlights,
        /// m_currentHighlightResource and the mouse flags are left as they are.
        /// </summary>
        void ResetStateData()
        {
            m_lastSelectionObjIds.Clear();
            m_selectedResources.Clear();
            m_lastSelectedResource = null;
            m_lastPathObjIds = null;
            m_rolloverPathObjIds = null;
        }

        /// <summary>
        /// Read from application preferences on every access, so a mode change applies from the
        /// next event onward.
        /// </summary>
        FactorySelectionMode SelectionMode
        {
            get
            {
                return FactoryApplication.AppPreferences.SelectionMode;
            }
        }

        /// <summary>
        /// Unhighlights the remembered ids that are neither erased nor effectively erased inside a
        /// read-only transaction, then empties the list; m_lastPathObjIds is nulled even when
        /// nothing was highlighted.
        /// </summary>
        void RemoveHighlight()
        {
            if (!m_lastHighlightedEntities.IsEmpty())
            {
                using (var trans = this.m_document.Database.TransactionManager.StartTransaction())
                {
                    foreach (var id in m_lastHighlightedEntities)
                    {
                        if (!id.IsErased && !id.IsEffectivelyErased)
                        {
                            var entity = (Entity) trans.GetObject(id, OpenMode.ForRead);
                            entity.Unhighlight();
                        }
                    }
                }
                m_lastHighlightedEntities.Clear();
            }
            m_lastPathObjIds = null;
        }

        /// <summary>
        /// Returns the input minus invalid or erased ids and minus any id that is an entity of the
        /// block definition of a block reference also in the input; e.g. {BR, E1, L} where BR's
        /// block contains E1 gives {BR, L}. List.Remove drops one occurrence per match, and
        /// GetObject needs an open top transaction from the caller.
        /// </summary>
        static IEnumerable<ObjectId> FitlerOutGeometriesInBlock(ICollection<ObjectId> ids)
        {
            if (ids == null)
            {
                throw new System.ArgumentNullException("ids");
            }

            var filterOutGeometries = new List<ObjectId>(ids);
            foreach (var id in ids)
            {
                if (!id.IsValid || id.IsErased)
                {
                    filterOutGeometries.Remove(id);
                    continue;
                }

                // The as cast makes non-block entities pass through untouched; only block
                // references trigger the scan of their definition.
                var br = id.GetObject(OpenMode.ForRead) as BlockReference;
                if (br != null)
                {
                    var btrId = br.BlockTableRecord;
                    var btr = (BlockTableRecord)btrId.GetObject(OpenMode.ForRead);
                    foreach (var brId in btr)
                    {
                        if (ids.Contains(brId))
                        {
                            filterOutGeometries.Remove(brId);
                        }
                    }
                }
            }
            return filterOutGeometries;
        }

        /// <summary>
        /// Needs m_rolloverPathObjIds already set by callback_Rollover; an empty path just clears
        /// the highlight and the tooltip flag.
        /// </summary>
        void TopDownRollover(RolloverEventArgs e)
        {
            if (m_rolloverPathObjIds.Length == 0)
            {
                RemoveHighlight();
                m_toolTipShow = false;
                return;
            }

            try
            {
                var db = this.m_document.Database;
                using (var trans = db.TransactionManager.StartTransaction())
                {
                    // Previous highlight and resource are dropped before the lookup, so a hover
                    // that finds no resource leaves nothing highlighted and m_toolTipShow false.
                    RemoveHighlight();
                    m_currentHighlightResource = null;
                    m_toolTipShow = false;
                    ResourceInstance resInstance;
                    List<ObjectId> filteredEntities;
                    if (TryGetResourceInstance(m_rolloverPathObjIds, out resInstance, out filteredEntities))
                    {
                        m_currentHighlightResource = resInstance;
                        m_toolTipShow = true;

                        foreach (var id in resInstance.GetAllGeometries(db))
                        {
                            // Entities already on the rollover path are skipped because the editor
                            // highlights them itself. Ids are added to m_lastHighlightedEntities
                            // so the next RemoveHighlight can undo them. The older highlight is
                            // removed before the lookup above.
                            if (!id.IsErased && !id.IsEffectivelyErased && !m_rolloverPathObjIds.Contains(id))
                            {
                                var entity = (Entity)trans.GetObject(id, OpenMode.ForRead);
                                entity.Highlight();
                                m_lastHighlightedEntities.Add(id);
                            }
                        }
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                ErrorReporter.Reporter.ReportError("Error", ex.Message, string.Empty);
            }
        }

        /// <summary>
        /// Copies the ids so the sequence is enumerated once inside a transaction, filters out
        /// block contents, and returns the first id that is resource geometry with a non-null
        /// instance. filteredEntities receives the whole filtered list, not just that resource's
        /// geometry.
        /// </summary>
        bool TryGetResourceInstance(IEnumerable<ObjectId> objIds,
            out ResourceInstance resourceInstance, out List<ObjectId> filteredEntities)
        {
            resourceInstance = null;
            var objIdsClone = new List<ObjectId>();
            filteredEntities = new List<ObjectId>();
            // Empty input returns false without starting a transaction; an AutoCAD exception is
            // reported and also yields false.
            if (objIds.IsEmpty())
            {
                return false;
            }

            try
            {
                using (this.m_document.Database.TransactionManager.StartTransaction())
                {
                    objIdsClone.AddRange(objIds);
                    var filterOutGeometries = FitlerOutGeometriesInBlock(objIdsClone);
                    foreach (var entityId in filterOutGeometries)
                    {
                        // For a path {BR, E_inner} with E_inner inside BR's block, only BR is
                        // tested here, so the outer reference decides which resource is found.
                        if (entityId.IsResourceGeometry())
                        {
                            var resInstance = entityId.ResourceInstance();
                            if (resInstance == null)
                            {
                                continue;
                            }

                            resourceInstance = resInstance;
                            filteredEntities.AddRange(filterOutGeometries);
                            return true;
                        }
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                ErrorReporter.Reporter.ReportError("Error", ex.Message, string.Empty);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Forgets the selection snapshot when the implied selection becomes empty or cannot be
        /// read, so the TopDown drill test in callback_SelectionAdded does not match stale ids.
        /// </summary>
        private void ActiveDocument_ImpliedSelectionChanged(object sender, System.EventArgs e)
        {
            if (!IsStarted)
                return;

            PromptSelectionResult sel = this.m_document.Editor.SelectImplied();
            if (sel.Status == PromptStatus.OK)
            {
                // clean up the last objs id info if nothing is selected
                if (sel.Value.Count == 0 && m_lastSelectionObjIds.Count > 0)
                {
                    m_lastSelectionObjIds.Clear();
                }
            }
            else
            {
                // also clean up the last objs id info if no value is selected
                if (m_lastSelectionObjIds.Count > 0)
                {
                    m_lastSelectionObjIds.Clear();
                }
            }
        }

        /// <summary>
        /// Records the hovered path on every started rollover; if it equals the path of the last
        /// handled selection, existing highlights are left in place.
        /// </summary>
        void callback_Rollover(object sender, RolloverEventArgs e)
        {
            if (!IsStarted)
                return;

            FullSubentityPath fsp = e.Highlighted;
            m_rolloverPathObjIds = fsp.GetObjectIds();
            if (m_lastPathObjIds != null)
            {
                if (IsCurrentPathEqualLast())
                {
                    // Both paths are same
                    return;
                }
            }

            // BottomUp never highlights whole resources on hover and only clears any TopDown
            // leftovers; TopDown highlights the hovered resource.
            switch (SelectionMode)
            {
                case FactorySelectionMode.BottomUp:
                    RemoveHighlight();
                    break;
                case FactorySelectionMode.TopDown:
                    TopDownRollover(e);
                    break;
            }
        }

        /// <summary>
        /// Wraps the editor point monitor used for tooltips; disposed in Dispose.
        /// </summary>
        private EditorRolloverPointMonitor m_rolloverPointMonitor = null;

        /// <summary>
        /// Detaching first means repeated calls leave a single subscription.
        /// </summary>
        public void AddRolloverPointMonitor()
        {
            this.m_rolloverPointMonitor.RolloverPointMonitor -= m_rolloverPointMonitor_RolloverPointMonitor;
                this.m_rolloverPointMonitor.RolloverPointMonitor += m_rolloverPointMonitor_RolloverPointMonitor;
        }

        /// <summary>
        /// Builds a tooltip for the picked entities in priority order: a resource, a chain route, a
        /// BIM connector, then an asset. Marks the result skipped when neither tooltip option is
        /// enabled.
        /// </summary>
        void m_rolloverPointMonitor_RolloverPointMonitor(object sender, RolloverPointMonitorEventArgs e)
        {
            if (!AcadApplicationUtils.RolloverTipsEnabled()
                && !AcadApplicationUtils.ShowToolTipsEnabled())
            {
                e.Result.Skipped = true;
                return;
            }

            // Ids of every picked path are merged into one list, so later checks see the entities
            // of all paths together.
            var fullSubentityPaths = e.Context.GetPickedEntities();

            var objIds = new List<ObjectId>();
            foreach (var path in fullSubentityPaths)
            {
                objIds.AddRange(path.GetObjectIds());

            }

            // Everything in this block needs rollover tips; resource checks also need IsStarted,
            // but the route and connector checks run even when tracking is stopped.
            if(AcadApplicationUtils.RolloverTipsEnabled())
            {
            if (IsStarted)
            {
                // Reuses the resource found by TopDownRollover without a second lookup.
                if (m_toolTipShow)
                {
                    if (m_currentHighlightResource != null)
                    {
                        this.AppendResourceTooltip(m_currentHighlightResource, e);
                        return;
                    }
                }

                // Nothing under the cursor: the popup is hidden and the result is left as is.
                if (objIds.IsEmpty())
                {
                    AnnotationPopupUtil.HidePopup();
                    return;
                }

                ResourceInstance resInstance;
                List<ObjectId> filteredEntities;
                if (TryGetResourceInstance(objIds, out resInstance, out filteredEntities))
                {
                    AnnotationPopupUtil.HidePopup();
                    AppendResourceTooltip(resInstance, e);
                    return;
                }
            }

            // Route tooltips apply only to a single picked polyline with route intelligence, so a
            // multi-entity pick falls through to the connector test.
            ObjectId routePolylineId;
            if (TryGetChainRoute(objIds, out routePolylineId))
            {
                using (this.m_document.Database.TransactionManager.StartTransaction())
                {
                    AnnotationPopupUtil.HidePopup();
                    AppendAssetChainTooltip(routePolylineId, e);
                }
                return;
            }

            ObjectId connectorId;
            // The first valid block reference in pick order that is a BIM connector wins.
            if (TryGetBIMConnector(objIds, out connectorId))
            {
                using (this.m_document.Database.TransactionManager.StartTransaction())
                {
                    AnnotationPopupUtil.HidePopup();
                    AppendBIMConnectorTooltip(connectorId, e);
                }
                return;
            }
            }

            // Asset tooltips depend on the show-tooltips option alone, independent of rollover
            // tips and IsStarted, and look only at the first picked id.
            if (AcadApplicationUtils.ShowToolTipsEnabled())
            {
                if (objIds.FirstOrDefault().IsAssetInstance())
                {
                    // The asset's stored schema is brought up to date before the tooltip reads it.
                    AssetInstanceDataMigrator.EnsureAssetInstanceSchemaIsUpToDate(objIds.FirstOrDefault());

                    // The document is locked and a transaction opened around
                    // DisplayTooltipForAsset; the result is then marked skipped, so no ToolTipText
                    // is set here for assets.
                    using (DocumentExtensions.LockDocument(m_document, "DisplayTooltipForAsset()"))
                    {
                        using (var DatabaseTransaction = this.m_document.Database.TransactionManager.StartTransaction())
                        {
                            ResourceUtilities.DisplayTooltipForAsset(DatabaseTransaction, objIds.FirstOrDefault());
                            e.Result.Skipped = true;
                            return;
                        }
                    }
                }
                AnnotationPopupUtil.HidePopup();

                // With show-tooltips on but rollover tips off, a non-asset pick ends skipped
                // instead of falling through.
                if (!AcadApplicationUtils.RolloverTipsEnabled())
                {
                    e.Result.Skipped = true;
                    return;
                }
            }
            // Reached when no tooltip was produced; the popup is hidden.
            AnnotationPopupUtil.HidePopup();
        }

        /// <summary>
        /// Needs both an instance and this document's ResourcePreferences; if either is missing
        /// ToolTipText is left unchanged.
        /// </summary>
        private void AppendResourceTooltip(ResourceInstance resourceInstance, RolloverPointMonitorEventArgs e)
        {
            var prefer = this.ResourcePreferences;
            if (resourceInstance != null && prefer != null)
            {
                e.ToolTipText = ResourceUtilities.GetTooltipStringForResource(prefer, resourceInstance);
            }
        }

        // like from gap menu when no resource is selected and only route is selected
        bool TryGetChainRoute(IEnumerable<ObjectId> objIds, out ObjectId routePolylineId)
        {
            // Exactly one id is required; two picked ids return false at once. The Polyline test
            // uses the id's class, so the object is not opened unless it passes.
            routePolylineId = ObjectId.Null;
            if (objIds.Count() != 1)
            {
                return false;
            }

            var id = objIds.FirstOrDefault();
            if (!id.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Polyline))))
            {
                return false;
            }

            // Route intelligence is read inside its own transaction, which ends before the method
            // returns.
            using (this.m_document.Database.TransactionManager.StartTransaction())
            {
                if (!id.HasRouteIntelligence())
                {
                    return false;
                }
            }

            routePolylineId = id;
            return true;
        }

        /// <summary>
        /// Scans ids in order inside a read transaction and returns the first valid, non-erased
        /// block reference that is a BIM connector; connectorId stays ObjectId.Null otherwise.
        /// </summary>
        private bool TryGetBIMConnector(IEnumerable<ObjectId> objIds, out ObjectId connectorId)
        {
            connectorId = ObjectId.Null;
            using (var transaction = this.m_document.Database.TransactionManager.StartTransaction())
            {
                foreach (var id in objIds)
                {
                    if (id.IsValid && !id.IsErased)
                    {
                        var dbObject = transaction.GetObject(id, OpenMode.ForRead);
                        if (dbObject is BlockReference && ((BlockReference)dbObject).IsBIMConnector())
                        {
                            connectorId = id;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing for a null or effectively erased id; an InvalidOperationException from the
        /// route tooltip builder is swallowed, leaving ToolTipText unset. The caller supplies the
        /// surrounding transaction.
        /// </summary>
        private void AppendAssetChainTooltip(ObjectId routePolylineId, RolloverPointMonitorEventArgs e)
        {
            if (!routePolylineId.IsNull && !routePolylineId.IsEffectivelyErased)
            {
                try
                {
                    e.ToolTipText = ResourceUtilities.GetTooltipStringForRoute(routePolylineId);
                }
                catch (System.InvalidOperationException)
                {
                }
            }
        }

        /// <summary>
        /// Same pattern as the route tooltip: null or effectively erased ids are ignored and an
        /// InvalidOperationException leaves ToolTipText unset.
        /// </summary>
        private void AppendBIMConnectorTooltip(ObjectId objectId, RolloverPointMonitorEventArgs e)
        {
            if (!objectId.IsNull && !objectId.IsEffectivelyErased)
            {
                try
                {
                    e.ToolTipText = ResourceUtilities.GetTooltipStringForBIMConnector(objectId);
                }
                catch (System.InvalidOperationException)
                {
                }
            }
        }

        /// <summary>
        /// Null when no FactoryDocument is registered for this document, which suppresses resource
        /// tooltips.
        /// </summary>
        ResourcePreferences ResourcePreferences
        {
            get
            {
                var factoryDoc = FactoryDocument.Find(this.m_document);
                return factoryDoc == null ? null : factoryDoc.ResourcePreferences;
            }
        }

        /// <summary>
        /// Acts only when the hook saw a left press. A first non-empty addition is a first click;
        /// later additions keep the current selection and arm a drill when the pick repeats the
        /// last path (BottomUp) or touches the last selection (TopDown).
        /// </summary>
        private void callback_SelectionAdded(object sender, SelectionAddedEventArgs e)
        {
            if (!IsStarted)
                return;

            bool isNeedKeepCurrentSelection = false;

            if (m_mouseDown)
            {
                // In this case, the m_mouseDown event may capture the first 
                // click after the command is active

                // does nothing for the second click out after the first click out to 
                // remove selected resource
                if (e.AddedObjects.Count == 0)
                {
                    m_selectionCount = 0;
                    return;
                }

                // the method is invoked being caused by the click out from command
                if (m_selectionCount == 0 && e.AddedObjects.Count != 0)
                {
                    m_selectionCount = e.AddedObjects.Count;
                    isNeedKeepCurrentSelection = false;
                }
                else
                {
                    switch (SelectionMode)
                    {
                        case FactorySelectionMode.BottomUp:
                            // BottomUp keeps the selection when an added id lies on the last
                            // handled path and the hovered path is unchanged since then.
                            if (m_lastPathObjIds != null)
                            {
                                foreach (var id in m_lastPathObjIds)
                                {
                                    if (e.AddedObjects.GetObjectIds().Contains(id))
                                    {
                                        if (IsCurrentPathEqualLast())
                                        {
                                            // The when detects the prompt drag,
                                            // if the rollover path container one of the entities in path entities container
                                            // it needs to keep the current selection
                                            isNeedKeepCurrentSelection = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                isNeedKeepCurrentSelection = false;
                            }

                            break;

                        case FactorySelectionMode.TopDown:
                            // TopDown keeps the selection when any id on the hovered path is
                            // already in the last selection snapshot.
                            if (m_rolloverPathObjIds == null)
                            {
                                isNeedKeepCurrentSelection = false;
                            }
                            else
                            {
                                foreach (var id in m_rolloverPathObjIds)
                                {
                                    if (m_lastSelectionObjIds.Contains(id))
                                    {
                                        // The when detects the prompt drag,
                                        // if the rollover path container one of the entities in path entities container
                                        // it needs to keep the current selection
                                        isNeedKeepCurrentSelection = true;
                                        break;
                                    }
                                }
                            }

                            break;
                    }
                }

                if (isNeedKeepCurrentSelection)
                {
                    // The set is stored for the button-up handler rather than acted on now, so a
                    // drag before release can still cancel the drill.
                    m_selectionSet = e.AddedObjects;
                    m_clickNextLevel = true;
                }
                else
                {
                    FirstClickForSelectionAdded(e.AddedObjects);
                }
                // Both flags are reset so the next addition needs a fresh press and
                // FirstClickForSelectionAdded is not blocked by this round's SetSelection.
                m_mouseDown = false;
                m_selectionChanged = false;

                if (m_lastSelectionObjIds != null)
                {
                    // The snapshot is rebuilt from the implied selection as it stands after any
                    // widening done above.
                    m_lastSelectionObjIds.Clear();
                    if (this.m_document != null && this.m_document.Editor != null)
                    {
                        PromptSelectionResult sel = this.m_document.Editor.SelectImplied();
                        if (sel.Status == PromptStatus.OK)
                        {
                            m_lastSelectionObjIds.AddRange(sel.Value.GetObjectIds());
                            // No event is raised when no resource is currently highlighted.
                            RaiseSelectedResourceAddEvent(m_currentHighlightResource);
                        }
                    }
                }

                // Both fields now hold the same array, so a repeat rollover compares equal until
                // the next path is recorded.
                m_lastPathObjIds = m_rolloverPathObjIds;
            }
        }

        void callback_SelectionRemoved(object sender, SelectionRemovedEventArgs e)
        {
            if (!IsStarted)
                return;
            return;
        }

        void callback_EnteringQuiescentState(object sender, EventArgs e)
        {
            if (!IsStarted)
                return;
            return;
        }

        /// <summary>
        /// A selection prompt that ends with nothing selected forgets the picked and last selected
        /// resources.
        /// </summary>
        void callback_PromptForSelectionEnding(object sender, PromptForSelectionEndingEventArgs e)
        {
            if (!IsStarted)
                return;

            if (e.Selection.Count == 0)
            {
                m_lastSelectedResource = null;
                m_selectedResources.Clear();
            }
        }

        void callback_DragEnded(object sender, DraggingEndedEventArgs e)
        {
            // Drag event will be first triggered when user clicks into the open space
            // As the mouse is pressed down, the dragging ended event will be triggered
            // if not, do not invoke the drag event later as m_isDragEnded is a bool
            // one extra click on the resource is still required
            m_isDragEnded = true;
        }

        /// <summary>
        /// Raises the clear notification once per change to an empty implied selection; later empty
        /// notifications hit the null-equals-null early return.
        /// </summary>
        private void callback_ImpliedSelectionChanged(object sender, System.EventArgs e)
        {
            if (!IsStarted)
                return;

            SelectionSet set = GetSelectedEntities();
            if (this.m_lastSelectionSet == set)
                return;
            this.m_lastSelectionSet = set;
            if (this.m_lastSelectionSet == null)
            {
                // The highlighted resource is forgotten even inside a command; only the event is
                // held back there.
                m_currentHighlightResource = null;

                if (!IsInCommand)
                {
                    RaiseSelectedResourcesClearEvent();
                }
            }
        }

        /// <summary>
        /// Only action hook codes are handled, and the message id is read from wParam.
        /// </summary>
        void OnMouseHookInvoked(object sender, HookEventArgs e)
        {
            if (!IsStarted)
                return;

            if (e.HookCode != HookCode.Action)
            {
                return;
            }

            switch ((WindowsMessage)(int)(IntPtr)e.wParam)
            {
                case WindowsMessage.WM_LBUTTONDOWN:
                    // This flag is what allows callback_SelectionAdded to act on the pick that
                    // follows.
                    m_mouseDown = true;
                    break;

                case WindowsMessage.WM_LBUTTONUP:
                    // A drill armed by callback_SelectionAdded runs only if no drag ended since it
                    // was armed; the drag flag is cleared on every release either way.
                    if (m_clickNextLevel)
                    {
                        m_clickNextLevel = false;
                        if (!m_isDragEnded)
                        {
                            ClickForNextLevel(m_selectionSet);
                        }
                    }
                    m_isDragEnded = false;
                    break;

                case WindowsMessage.WM_RBUTTONDOWN:
                    // A right press hides any annotation popup left by the tooltip code.
                    AnnotationPopupUtil.HidePopup();
                    break;
            }
        }

        /// <summary>
        /// Widens a TopDown first click to the whole resource highlighted by TopDownRollover: the
        /// highlight is removed, the resource is recorded as picked and last selected, and all its
        /// geometries are merged into the implied selection.
        /// </summary>
        private void FirstClickForSelectionAdded(SelectionSet selectionSet)
        {
            if (m_mouseDown)
            {
                if (m_selectionChanged)
                {
                    return;
                }

                List<ObjectId> currentSeletionObjects = new List<ObjectId>();
                if (SelectionMode == FactorySelectionMode.BottomUp)
                {
                    // just add the selected entities into current seleciton object collection
                    currentSeletionObjects.AddRange(selectionSet.GetObjectIds());
                }
                else
                {
                    // No extra highlight means no resource was hovered, so the editor's own
                    // selection stands.
                    if (m_lastHighlightedEntities.Count == 0)
                        return;

                    {
                        RemoveHighlight();

                        using (this.m_document.Database.TransactionManager.StartTransaction())
                        {
                            if (m_currentHighlightResource == null)
                            {
                                return;
                            }

                            ResourceInstance resInstance = m_currentHighlightResource;
                            if (!m_selectedResources.Contains(resInstance))
                            {
                                m_selectedResources.Add(resInstance);
                            }

                            IEnumerable<ObjectId> resInstGeoms =
                                resInstance.GetAllGeometries(this.m_document.Database);
                            m_lastSelectedResource = resInstance;

                            // preventing the assets row geometries are empty
                            // get the instance properties failed in this case by iterating resource instance entity
                            foreach (var id in selectionSet.GetObjectIds())
                            {
                                if (id.IsResourceGeometry())
                                {
                                    ResourceInstance tempResInstance = id.ResourceInstance();
                                    if (tempResInstance != null && tempResInstance.Id == resInstance.Id)
                                    {
                                        // A picked id that belongs to this resource but is missing
                                        // from its geometry list abandons the widening and leaves
                                        // the selection unchanged.
                                        if (!resInstGeoms.Contains(id))
                                        {
                                            return;
                                        }
                                    }
                                }
                            }

                            foreach (var id in resInstGeoms)
                            {
                                if (!currentSeletionObjects.Contains(id))
                                {
                                    currentSeletionObjects.Add(id);
                                }
                            }
                            SetSelection(currentSeletionObjects, selectionSet);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the drill for the current mode; TopDown drilling is skipped while the factory
        /// database has optimization active.
        /// </summary>
        private void ClickForNextLevel(SelectionSet selectionSet)
        {
            switch (SelectionMode)
            {
                case FactorySelectionMode.BottomUp:
                    BottomUpNextLevel(selectionSet);
                    break;

                case FactorySelectionMode.TopDown:
                    var doc = FactoryDocument.Find(this.m_document);
                    if(!doc.Database.IsOptimizationActive)
                    {
                        TopDownNextLevel(selectionSet);
                    }
                    break;
            }
        }

        /// <summary>
        /// Replaces the implied selection with exactly the hovered path's ids, after telling
        /// listeners that resource selection was cleared; with no recorded path it does nothing.
        /// </summary>
        void TopDownNextLevel(SelectionSet selectionSet)
        {
            if (m_rolloverPathObjIds == null)
                return;

            using (this.m_document.Database.TransactionManager.StartTransaction())
            {
                RaiseSelectedResourcesClearEvent();

                var currentSeletionObjects = new List<ObjectId>(m_rolloverPathObjIds);
                SetSelection(currentSeletionObjects, selectionSet, true);
            }
        }

        /// <summary>
        /// Merges the last selected resource's geometries, each picked plain entity, and every
        /// geometry of each picked resource, then adds them to the implied selection. Example: last
        /// resource {a,b}, picks c (plain) and d (of a resource with {d,e}) give {a,b,c,d,e}, and
        /// that resource becomes the last selected.
        /// </summary>
        void BottomUpNextLevel(SelectionSet selectionSet)
        {
            var currentSeletionObjects = new List<ObjectId>();
            var db = this.m_document.Database;

            using (db.TransactionManager.StartTransaction())
            {
                //if the entity positioned is inside the active resource select the whole resource
                if (m_lastSelectedResource != null)
                {
                    foreach (
                        var id in m_lastSelectedResource.GetAllGeometries(db))
                    {
                        if (!currentSeletionObjects.Contains(id))
                        {
                            currentSeletionObjects.Add(id);
                        }
                    }
                }

                foreach (var id in selectionSet.GetObjectIds())
                {
                    // Plain entities are added without a duplicate check; SetSelection skips ids
                    // already present.
                    if (!id.IsResourceGeometry())
                    {
                        currentSeletionObjects.Add(id);
                        continue;
                    }

                    ResourceInstance resInstance = id.ResourceInstance();
                    if (resInstance == null)
                    {
                        continue;
                    }

                    foreach (var gid in resInstance.GetAllGeometries(db))
                    {
                        if (!currentSeletionObjects.Contains(gid))
                        {
                            currentSeletionObjects.Add(gid);
                        }
                    }
                    // Each picked resource becomes the highlighted and last selected one and
                    // raises an add event, so with several the last one processed wins.
                    m_lastSelectedResource = resInstance;

                    // Need to highlight the instance for ctrl do not highlight it after the first click before hover resource
                    m_currentHighlightResource = resInstance;
                    RaiseSelectedResourceAddEvent(m_currentHighlightResource);
                }

                SetSelection(currentSeletionObjects, selectionSet);
            }
        }

        /// <summary>
        /// With ignoreLastSelection the list becomes the whole selection. Otherwise it is appended
        /// to the current implied selection (or to selectionSet when that cannot be read); e.g.
        /// implied {a,b} plus {b,c} gives {a,b,c} and sets m_selectionChanged.
        /// </summary>
        void SetSelection(List<ObjectId> currentSeletionObjects,
            SelectionSet selectionSet, bool ignoreLastSelection = false)
        {
            List<ObjectId> impliedOrSelectionSet = null;
            if (ignoreLastSelection)
            {
                impliedOrSelectionSet = currentSeletionObjects;
            }
            else
            {
                SelectionSet impliedOrSelection = selectionSet;

                PromptSelectionResult promptSelectionResult = this.m_document.Editor.SelectImplied();
                if (promptSelectionResult != null)
                {
                    if (promptSelectionResult.Status == PromptStatus.OK)
                    {
                        impliedOrSelection = promptSelectionResult.Value;
                    }
                }

                impliedOrSelectionSet = new List<ObjectId>(impliedOrSelection.GetObjectIds());
                foreach (var id in currentSeletionObjects)
                {
                    // Works as a contains test because FirstOrDefault yields ObjectId.Null when
                    // nothing matches.
                    if (impliedOrSelectionSet.FirstOrDefault(n => n == id).IsNull)
                    {
                        impliedOrSelectionSet.Add(id);
                        m_selectionChanged = true;
                    }
                }
            }

            // An empty result leaves the selection untouched, and any exception from
            // SetImpliedSelection is swallowed.
            if (impliedOrSelectionSet.Count > 0)
            {
                try
                {
                    this.m_document.Editor.SetImpliedSelection(impliedOrSelectionSet.ToArray());
                }
                catch
                {
                }
            }
        }

        private bool IsCurrentPathEqualLast()
        {
            return SameObjectIdArray(m_rolloverPathObjIds, m_lastPathObjIds);
        }

        /// <summary>
        /// Order-insensitive comparison: the same array reference matches at once, otherwise every
        /// id must appear in the other array and the counts must agree; [a,b] vs [b,a] is true,
        /// [a,b] vs [a,b,c] is false.
        /// </summary>
        private static bool SameObjectIdArray(ObjectId[] selfIds, ObjectId[] comparingIds)
        {
            if (selfIds == comparingIds)
            {
                return true;
            }

            foreach (var id in selfIds)
            {
                if (!comparingIds.Contains(id))
                {
                    return false;
                }
            }
            return selfIds.Count() == comparingIds.Count();
        }

        /// <summary>
        /// No event for a null resource or when nothing is subscribed; the true flag marks an
        /// addition.
        /// </summary>
        private void RaiseSelectedResourceAddEvent(ResourceInstance resInstance)
        {
            if (resInstance == null || SelectedResourceChanged == null)
            {
                return;
            }

            SelectedResourceChanged.Invoke(this, new SelectedResourceChangedEventArgs(resInstance, true));
        }

        /// <summary>
        /// Same as the add event but with false, marking a removal.
        /// </summary>
        private void RaiseSelectedResourceRemoveEvent(ResourceInstance resInstance)
        {
            if (resInstance == null || SelectedResourceChanged == null)
            {
                return;
            }

            SelectedResourceChanged.Invoke(this, new SelectedResourceChangedEventArgs(resInstance, false));
        }

        private void RaiseSelectedResourcesClearEvent()
        {
            if (SelectedResourcesClear == null)
            {
                return;
            }

            // Passes null rather than EventArgs.Empty, so handlers must not dereference the args.
            SelectedResourcesClear.Invoke(this, null);
        }

        /// <summary>
        /// Null both when SelectImplied returns null and when its status is not OK, which is how an
        /// empty implied selection reaches callback_ImpliedSelectionChanged.
        /// </summary>
        private SelectionSet GetSelectedEntities()
        {
            PromptSelectionResult sel = this.m_document.Editor.SelectImplied();
            if (sel == null)
            {
                return null;
            }

            SelectionSet selSet = null;
            if (sel.Status == PromptStatus.OK)
            {
                selSet = sel.Value;
            }
            return selSet;
        }
    }
}
