/*
 * Tracks which asset instances are selected in one AutoCAD document and reports changes through
 * two static events. Start subscribes to the editor's SelectionAdded event and installs a local
 * keyboard hook, and Stop or Dispose detaches both. Each selection pass is compared with the
 * previous one, first as raw object ids and then reduced to asset instances, and the changed event
 * fires only when the asset subset differs. A released Escape key empties both cached lists and
 * asks the matching FactoryDocument to clear its selections, and no clear event is raised in that
 * case.
 */
using System;
using System.Linq;

using System.Collections.Generic;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;

using AcadAppServices = Autodesk.AutoCAD.ApplicationServices;
using AcadDbIntServices = Autodesk.AutoCAD.DatabaseServices; 
using AcadGeometry = Autodesk.AutoCAD.Geometry;
using FactoryModels= Autodesk.Factory.Models; 
using Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    /// <summary>
    /// Carries a resource instance and whether it became selected; both values are fixed at
    /// construction.
    /// </summary>
    public class SelectedResourceChangedEventArgs : System.EventArgs
    {
        public ResourceInstance ResourceInstance
        {
            get; private set;
        }

        public bool IsSelected
        {
            get; private set;
        }

        public SelectedResourceChangedEventArgs(ResourceInstance resInstance, bool isSelected) 
        {
            ResourceInstance = resInstance;
            IsSelected = isSelected;
        }
    }

    public sealed class AssetInstanceSelection : IDisposable
    {              
        #region Private data
        /// <summary>
        /// Object ids from the latest accepted SelectionAdded pass, used to skip repeated passes
        /// that carry the same ids.
        /// </summary>
        private List<ObjectId> m_lastSelectedObjects;    
        /// <summary>
        /// Asset-instance subset of m_lastSelectedObjects; this same list object is exposed by
        /// LastSelectedAssetInstances and rebuilt in place.
        /// </summary>
        private List<ObjectId> m_lastSelectedAssetInstances;
        private readonly LocalWindowsHook m_keyboardHook = new LocalWindowsHook(WindowsHookType.KeyboardHook);
        /// <summary>
        /// Guards Advise and UnAdvise so handlers are attached at most once and detached only when
        /// attached.
        /// </summary>
        private bool m_advised;
        private Document m_document;
         /// <summary>
         /// Compared with the whole Flags value in IsACMWindowSelecting; a pass whose flags equal
         /// exactly this value is ignored.
         /// </summary>
         const int ACM_WIN_SELECT_FLAG = 0x2020;
        #endregion 

        #region Constructor and Destructor
        public AssetInstanceSelection(Document document)
        {
            m_document = document;          
            m_lastSelectedObjects = new List<ObjectId>();
            m_lastSelectedAssetInstances = new List<ObjectId>();
        }

        #endregion
        #region Public methods
        public void Start()
        {
            Advise();
        }

        public void Stop()
        {
            UnAdvise();
            ClearSelection(true);
        }

        /// <summary>
        /// With bRaiseEvent false the caches are emptied silently, so subscribers may still show
        /// the old selection.
        /// </summary>
        public void ClearSelection(bool bRaiseEvent = true)
        {
            m_lastSelectedObjects.Clear();
            m_lastSelectedAssetInstances.Clear();
            if (bRaiseEvent)
            {
                RaiseAssetInstanceSelectionClearEvent();
            }
        }

        public void Dispose()
        {
            // Detaches handlers but keeps the caches and raises no clear event, unlike Stop.
            UnAdvise();
            m_keyboardHook.Dispose();
        }
        #endregion

        #region "Events event handlers"

        /// <summary>
        /// Both events are static, so a subscriber hears from every AssetInstanceSelection
        /// instance, and the sender tells them apart.
        /// </summary>
        public static event EventHandler<SelectedAssetInstanceChangedEventArgs> SelectedAssetInstanceChanged;
        public static event EventHandler  SelectedAssetInstanceClear;

        #endregion

        /// <summary>
        /// Returns the live cache, not a copy, so its contents change whenever a selection is
        /// accepted or cleared.
        /// </summary>
        public List<ObjectId> LastSelectedAssetInstances
        {
            get { return m_lastSelectedAssetInstances; }
        }

        #region Private methods
        private void Advise()
        {
            if(!m_advised)
            {
                m_keyboardHook.Uninstall();
                m_keyboardHook.Install();
                m_keyboardHook.HookInvoked += m_keyboardHook_HookInvoked;
                m_document.Editor.SelectionAdded += Editor_SelectionAdded;
                m_advised = true;
            }
        }

        private void UnAdvise()
        {
            if(m_advised)
            {
                m_keyboardHook.HookInvoked -= m_keyboardHook_HookInvoked;
                m_document.Editor.SelectionAdded -= Editor_SelectionAdded;
                m_keyboardHook.Uninstall();
                m_advised = false;
            }
        }
        
        private void Editor_SelectionAdded(object sender, SelectionAddedEventArgs e)
        {
            if(IsACMWindowSelecting(e))
            {
                return;
            }

            // Ignore selection when it is triggered by commands, e.g. erase
            if(m_document.CommandInProgress.Equals("ERASE", StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }
            
            var objIds = e.AddedObjects.GetObjectIds();
            // Change test: a different count, or any cached id missing from the new pass. For
            // example, cached [A,B] and new [B,A] count as unchanged, and nothing further runs.
            if(objIds.Count() != m_lastSelectedObjects.Count ||
               m_lastSelectedObjects.Except(objIds).Any())
            {
                m_lastSelectedObjects.Clear();
                m_lastSelectedObjects.AddRange(objIds);
                
                var newSelectedAssetInstances =
                    m_lastSelectedObjects.FindAll(n => n.IsAssetInstance());
                // The same test on the asset subset, so a pass that changes only non-asset objects
                // updates m_lastSelectedObjects without raising an event.
                if(newSelectedAssetInstances.Count != m_lastSelectedAssetInstances.Count ||
                    m_lastSelectedAssetInstances.Except(newSelectedAssetInstances).Any())
                { 
                    m_lastSelectedAssetInstances.Clear();
                    m_lastSelectedAssetInstances.AddRange(newSelectedAssetInstances);

                    RaiseAssetInstanceSelectionChangedEvent(m_lastSelectedAssetInstances);                
                }
            }            
        }

        private bool IsACMWindowSelecting(SelectionAddedEventArgs e)
        {
            if((int)e.Flags == ACM_WIN_SELECT_FLAG)
            {
                return true;
            }
            return false;
        }

        private void m_keyboardHook_HookInvoked(object sender, HookEventArgs e)
        {
            if(e.HookCode != HookCode.NoError)
            {
                return;
            }

            // Key messages during a measuring operation leave the selection cache untouched.
            if (MeasureUtilities.IsMeasuring)
                return;

            // Check if it is key up with ESC
            const long keyup_flag                  = 0xC0010001;
            bool isKeyUpOrKeyDown = ((Int64)e.lParam == keyup_flag);

            // The cache is cleared only when lParam equals keyup_flag exactly and wParam is the
            // Escape code; every other key message is ignored.
            if ((((Int64)e.wParam) == 0x1B) && isKeyUpOrKeyDown)
            {
                if(m_lastSelectedObjects.Any())
                {
                    m_lastSelectedObjects.Clear();                  
                }                

                if(m_lastSelectedAssetInstances.Any())
                {
                    m_lastSelectedAssetInstances.Clear();

                    // The document-level clear runs only when asset instances were cached, and it
                    // is skipped when no FactoryDocument matches this document.
                    var factoryDocument = FactoryDocument.Find(m_document);
                    if(factoryDocument != null)
                    {
                        factoryDocument.ClearSelections();
                    }
                }
            }
        }

        private void RaiseAssetInstanceSelectionChangedEvent(IList<ObjectId> currentSelectedInstances)
        {
            // Nothing is raised when no handler is attached or the list is null.
            if (SelectedAssetInstanceChanged == null || currentSelectedInstances == null)
            {
                return;
            }
            SelectedAssetInstanceChanged(this, new SelectedAssetInstanceChangedEventArgs(currentSelectedInstances));    
        }

        private void RaiseAssetInstanceSelectionClearEvent()
        {
            if (SelectedAssetInstanceClear == null)
            {
                return;
            }

            // Handlers receive null as the event args.
            SelectedAssetInstanceClear(this, null);
        }
        #endregion
    }

    public class SelectedAssetInstanceChangedEventArgs : System.EventArgs
    {
        public List<ObjectId> AssetInstances
        {
            get; private set;
        }

        public SelectedAssetInstanceChangedEventArgs(IList<ObjectId> selectedAssetInstances)
        {
            // Copies the incoming list, so handlers keep a snapshot that later Clear or AddRange
            // calls on the cache don't change.
            AssetInstances = new List<ObjectId>();
            AssetInstances.AddRange(selectedAssetInstances);            
        }
    }
}
