/*
 * View-model state for the add-in's ribbon: its boolean properties report whether controls should
 * be enabled or checked, judged from the active drawing and the environment. The constructor hooks
 * the application's Idle event. On each idle tick, eight of these flags are gathered into a bit
 * snapshot and the active document is compared with the one last seen. When either differs, WPF is
 * asked to re-query command CanExecute and the point cloud indicator ribbon is refreshed. Most
 * getters read the current MDI active document on each call and return a fixed default when no
 * drawing is open.
 */
using System;
using System.Collections;
using Autodesk.Factory.Interop.Installation;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.AutoCAD.Windows;
using System.Windows;
using Autodesk.Windows;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application; 

namespace Autodesk.Factory.AutoCAD.Addin.Ribbon
{
    sealed internal class RibbonViewModel
    {
        /// <summary>
        /// Holds the last snapshot from IsStateChanged, in the order of its array. It stays null
        /// until the first idle tick.
        /// </summary>
        private BitArray StateMap;        // true means the property is true
        /// <summary>
        /// Last active document seen by IsActiveDocumentChanged, which overwrites it through a ref
        /// parameter.
        /// </summary>
        public Autodesk.AutoCAD.ApplicationServices.Document ActiveDoc;

        public RibbonViewModel()
        {
            AssetBuilderRibbonLoaded = false;
            // From here on, every idle tick reads the system variables and document queries below.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += Application_Idle;
            RibbonUtil.HideAssetBuilderTab();
        }

        void Application_Idle(object sender, EventArgs e)
        {
            // Because || short-circuits, the document check runs only when no flag changed. If a
            // document switch also flips a flag, ActiveDoc is updated on a later tick, which
            // causes one more refresh.
            if (IsStateChanged(ref StateMap) || IsActiveDocumentChanged(ref ActiveDoc))
            {
                // Makes WPF call CanExecute again on bound commands so ribbon buttons pick up the
                // new state.
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                RibbonUtil.UpdatePointCloudSVIndicatorRibbon();
            }
        }

        /// <summary>
        /// Plain stored flag. The constructor clears it and nothing in this class reads it.
        /// </summary>
        public bool AssetBuilderRibbonLoaded
        {
            get;
            set;
        }

        public bool IsImportExportLayoutEnabled
        {
            get
            {
                string EnableImportExportLayout = "1";
                string env = Environment.GetEnvironmentVariable("FactoryEnableImportExportLayout");
                // Only the exact value "1" enables the feature. An unset variable, "0" or " 1" all
                // yield false.
                return env != null && string.Compare(env, EnableImportExportLayout) == 0;
            }
        }

        /// <summary>
        /// Detect if there are any Jobs in active document.
        /// </summary>
        public bool HasJobs
        {
            get
            {
                var doc = AcApp.DocumentManager.MdiActiveDocument;
                if (doc != null)
                    return doc.HasRoutings();
                return false;
            }
        }

        /// <summary>
        /// Detect if there are any Stations in active document.
        /// </summary>
        public bool HasStations
        {
            get
            {
                var doc = AcApp.DocumentManager.MdiActiveDocument;
                if (doc != null)
                    return doc.HasStations();
                return false;
            }
        }

        /// <summary>
        /// Detect if there are any Products in active document.
        /// </summary>
        public bool HasProducts
        {
            get
            {
                var doc = AcApp.DocumentManager.MdiActiveDocument;
                if (doc != null)
                    return doc.HasProducts();
                return false;
            }
        }

        /// <summary>
        /// Detect if there are any Factory Objects (Routings, Stations, or Products) in the active document.
        /// </summary>
        public bool HasFactoryObjects
        {
            get
            {
                // Checks stations, then products, then jobs, stopping at the first true one.
                return HasStations || HasProducts || HasJobs;
            }
        }

        public bool NotInPlaceEditXRef
        {
            get
            {
                // True only when neither in-place editing nor the block editor is active.
                return NotInPlaceEditBlockOrXRef && NotInBlockEditor;
            }
        }

        /// <summary>
        /// Not computed here: it defaults to false until something assigns it, and the idle
        /// snapshot just records whatever value it holds.
        /// </summary>
        public bool NotInPlaceEditBlockOrXRef
        {
            get;
            set;
        }

        public bool NotInBlockEditor
        {
            get
            {
                // With no drawing open there is no editor, so the answer is true, unlike
                // InModelSpace, which returns false.
                if (AcApp.DocumentManager.MdiActiveDocument == null)
                    return true;

                short level = (short)AcApp.UIBindings.SystemVariables["BLOCKEDITOR"].Value;
                // A BLOCKEDITOR value of 1 means the block editor is open.
                return level != 1;
            }
        }

        public bool IsInventorInstalled
        {
            get
            {
                return ProductInstallation.IsInventorInstalled();
            }
        }

        public bool IsNavisworksInstalled
        {
            get
            {
                return ProductInstallation.IsNavisworksInstalled();
            }
        }

        public bool InModelSpace
        {
            get
            {
                if (AcApp.DocumentManager.MdiActiveDocument == null)
                    return false;

                short tilemode = (short)AcApp.UIBindings.SystemVariables["TILEMODE"].Value;
                // TILEMODE 1 is the Model tab; 0 is a layout.
                return tilemode == 1;
            }
        }

        /// <summary>
        /// Determines whether the ribbon control state has changed since last check
        /// </summary>
        private bool IsStateChanged(ref BitArray originalState)
        {
            // Positions are fixed: index 0 is InModelSpace through index 7 is IsSVLabelChecked.
            // Reordering is harmless, because the whole array is compared, but the length must
            // stay equal to the stored snapshot.
            bool[] newState = new bool[8] {
                InModelSpace,
                NotInPlaceEditBlockOrXRef,
                NotInBlockEditor,
                HasStations,
                HasProducts,
                HasJobs,
                IsSVIndicatorChecked,
                IsSVLabelChecked
            };

            // The first call reports a change, so the ribbon is refreshed once at start-up.
            if (originalState == null)
            {
                originalState = new BitArray(newState);
                return true;
            }

            bool stateChanged = false;
            // If the lengths ever differed, nothing would be compared and false would come back on
            // every tick.
            if (originalState.Count == newState.Length)
            {
                for (int i = 0; i < originalState.Count; ++i)
                {
                    if (newState[i] != originalState[i])
                    {
                        stateChanged = true;
                        // Only the differing bits are written back. For example, when only
                        // HasStations goes from false to true, bit 3 is updated and true is
                        // returned.
                        originalState[i] = newState[i];
                    }
                }
            }

            return stateChanged;
        }

        /// <summary>
        /// Determines whether the active AutoCAD document has changed in the MDI environment.
        /// </summary>
        private bool IsActiveDocumentChanged(ref Autodesk.AutoCAD.ApplicationServices.Document activeDoc)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;
            // Compares by reference, so closing the last drawing (going to null) also counts as a
            // change.
            bool docChanged = doc != activeDoc;
            activeDoc = doc;
            return docChanged;
        }

        /// <summary>
        /// Associates the ViewModel to the UI control (Point Cloud Access Point Indicator)
        /// </summary>
        public bool IsSVIndicatorChecked
        {
            get
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;
                if (doc == null)
                    return false;

                // A drawing with no factory document behaves as unchecked.
                var fdoc = FactoryDocument.Find(doc);
                if (fdoc == null)
                    return false;

                return fdoc.PointCloudPreferences.ShowRealViewAccessPointIndicator;
            }
            set
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;
                if (doc == null)
                    return;

                var fdoc = FactoryDocument.Find(doc);
                if (fdoc == null)
                    return;

                // Writes are silently dropped when no drawing or factory document exists, so the
                // bound toggle snaps back on the next read.
                PointCloudAccessPointVisibilityHelper.UpdateIndicatorOption(fdoc, value);
            }
        }

        /// <summary>
        /// Associates the ViewModel to the UI control
        /// </summary>
        public bool IsSVLabelChecked
        {
            get
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;
                if (doc == null)
                    return false;

                var fdoc = FactoryDocument.Find(doc);
                if (fdoc == null)
                    return false;

                // Mirrors IsSVIndicatorChecked but reads and writes the label preference instead.
                return fdoc.PointCloudPreferences.ShowRealViewLabel;
            }
            set
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;
                if (doc == null)
                    return;

                var fdoc = FactoryDocument.Find(doc);
                if (fdoc == null)
                    return;

                PointCloudAccessPointVisibilityHelper.UpdateLabelOption(fdoc, value);
            }
        }
    }
}
