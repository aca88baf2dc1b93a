using System;
using Autodesk.Factory.AutoCAD.ViewModels;
using Autodesk.Factory.AutoCAD.Addin.Views;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using System.Windows.Interop;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.Factory.AutoCAD.Addin
{
    /// <summary>
    /// Manages optimization indicator and machine window for a document.
    /// </summary>
    /// <remarks>
    /// This class manages the optimization results heads-up visuals for a specific <see cref="FactoryDocument"/>.
    /// An instance of this class is retrieved with the GetOptimizationContainer() method of FactoryDocument.
    /// There is only one instance of OptimizationContainer for each FactoryDocument. The instance is stored as
    /// User Data in the underlying AutoCAD Document.
    /// </remarks>
    internal sealed class OptimizationContainer
    {
        /// <summary>
        /// Held for the container's whole lifetime; every window position, focus call and database
        /// check in this class goes through this document.
        /// </summary>
        private readonly FactoryDocument m_factoryDocument;

        /// <summary>
        /// This is used when we are performing an optimization analysis
        /// </summary>
        private readonly OptimizationIndicatorsWindow m_optimizationIndicatorsWindow;

        /// <summary>
        /// This is used when we are performing a machine analysis graph
        /// </summary>
        private readonly MachineUtilizationWindow m_machineUtilizationWindow;

        /// <summary>
        /// This is used when we are performing transport analysis
        /// </summary>
        private readonly StationIndicatorWindow m_indicatorWindow;

        /// <summary>
        /// This is the key used for storing this OptimizationContainer in the UserData dictionary of a Document
        /// </summary>
        internal const string UserDataKey = "FACT_OptimizationContainer";

        /// <summary>
        /// Create an OptimizationContainer for this specific FactoryDocument.
        /// </summary>
        /// <remarks>
        /// This class maintains a reference for the lifetime of the FactoryDocument. The FactoryDocument does
        /// not need to keep a reference, we can access the OptimizationContainer via the FactoryDocumentExtensions
        /// class using the (internal) GetOptimizationContainer() function.
        /// </remarks>
        /// <param name="factoryDoc">
        /// The FactoryDocument for this container.
        /// </param>
        public OptimizationContainer(FactoryDocument factoryDoc)
        {
            // A null document would leave every later call without a native document or database
            // to work on.
            if (factoryDoc == null)
            {
                throw new ArgumentNullException("factoryDoc");
            }

            m_factoryDocument = factoryDoc;

            // The document's window is passed to the indicators window and later used for default
            // placement and focus.
            var parentWindow = m_factoryDocument.NativeDocument.Window;

            //create the indicator windows
            m_optimizationIndicatorsWindow = new OptimizationIndicatorsWindow(parentWindow, AcadApplication.MainWindow.Handle);
            // Setting the owner to the AutoCAD main window keeps the indicators window tied to it
            // instead of floating free as a separate top-level window.
            WindowInteropHelper wih1 = new WindowInteropHelper(m_optimizationIndicatorsWindow);
            wih1.Owner = AcadApplication.MainWindow.Handle;

            //create the machine collection window
            m_machineUtilizationWindow = new MachineUtilizationWindow(m_factoryDocument);
            WindowInteropHelper wih = new WindowInteropHelper(m_machineUtilizationWindow);
            wih.Owner = AcadApplication.MainWindow.Handle;

            // Unlike the two windows above, this one is given no owner handle here.
            m_indicatorWindow = new StationIndicatorWindow(m_factoryDocument);

            // Both windows must share one view model before ClearTransient runs, since the
            // ViewModel getter reads it back from one of them.
            ResetViewModel();

            // It's possible that this OptimizationContainer was created without a previous OptimizationContainer instance
            // being closed. In that case, it is possible that stale old graph material is associated with the container,
            // so clear it out.
            ViewModel.ClearTransient();

            // Listen system variable changes to know when the Document is closed/Application is closed
            AcadApplication.SystemVariableChanging += Application_SystemVariableChanging;
            // We need also to listern to the system variable to know when the regen has to be done when it is done in a block in model space
            AcadApplication.SystemVariableChanged += Application_SystemVariableChanged;

            // These handlers are application-wide, so they stay attached until RemoveEventHandlers
            // runs; a container dropped without that call still receives events.
            LayoutManager.Current.LayoutSwitched += Current_LayoutSwitched;
        }

        /// <summary>
        /// LayoutManager.Current.LayoutSwitched event handler
        /// </summary>
        /// <param name="sender">event Sender</param>
        /// <param name="e">LayoutEvent args</param>
        private void Current_LayoutSwitched(object sender, LayoutEventArgs e)
        {
            //Make a regen if is Model.
            if(e.Name.Equals("Model"))
            {
                // Acts on the active document, which may differ from the document this container
                // belongs to.
                AcadApplication.DocumentManager.MdiActiveDocument.Editor.UpdateTiledViewportsFromDatabase();
            }
        }

        /// <summary>
        /// Listen to system variable changes
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">Event arguments</param>
        private void Application_SystemVariableChanging(object sender, SystemVariableChangingEventArgs e)
        {
            // Only TILEMODE matters here; every other system variable change is ignored.
            if (e.Name == "TILEMODE")
            {
                // The variable is read before the change is applied, so a value of 1 means the
                // drawing is leaving model space.
                if ((short)AcadApplication.TryGetSystemVariable("TILEMODE") == 1)
                {
                    // The analysis can only run in model space, so it is stopped on the way out.
                    StopActiveAnalysis();
                }
            }
        }

        /// <summary>
        /// Runs after the change, so the regen sees the new TILEMODE value.
        /// </summary>
        private void Application_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            if (e.Name == "TILEMODE")
            {
                // The regen is skipped when the value did not actually change.
                if(e.Changed)
                {
                    FactoryDocument.NativeDocument.Editor.Regen();
                }

            }
        }

        /// <summary>
        /// When there is an analysis started and the user changes AutoCAD to paper space we need to stop the
        /// analysis as our tools do not support this functionality.
        /// </summary>
        private void StopActiveAnalysis()
        {
            // The event fires for every open document, so only the container of the active
            // document stops its analysis.
            if (m_factoryDocument.NativeDocument == AcadApplication.DocumentManager.MdiActiveDocument)
            {
                HideIndicators();
            }
        }

        /// <summary>
        /// One new view model is shared by both windows through the ViewModel setter.
        /// </summary>
        private void ResetViewModel()
        {
            ViewModel = new OptimizationResultViewModel(m_factoryDocument);
        }

        private FactoryDocument FactoryDocument
        {
            get
            {
                return m_factoryDocument;
            }
        }

        private FactoryDatabase FactoryDatabase
        {
            get
            {
                return m_factoryDocument.Database;
            }
        }

        /// <summary>
        /// The getter picks the window that matches the running analysis type; with no engine, or
        /// any other type, it falls back to the indicators window.
        /// </summary>
        internal OptimizationResultViewModel ViewModel
        {
            get
            {
                if (FactoryDatabase.AnalysisEngine != null)
                {
                    if (FactoryDatabase.AnalysisEngine.AnalysisType == AnalysisTypes.TransportationPlanning)
                        return m_optimizationIndicatorsWindow.ViewModel;

                    if (FactoryDatabase.AnalysisEngine.AnalysisType == AnalysisTypes.MachineUtilization)
                        return m_machineUtilizationWindow.ViewModel;
                }


                return m_optimizationIndicatorsWindow.ViewModel;
            }
            // Both windows always receive the same instance, so either one returns the current
            // view model.
            private set
            {
                m_optimizationIndicatorsWindow.ViewModel = value;
                m_machineUtilizationWindow.ViewModel = value;
            }

        }

        /// <summary>
        /// Must be called before the container is discarded; the application and layout manager
        /// keep references to these handlers.
        /// </summary>
        internal void RemoveEventHandlers()
        {
            AcadApplication.SystemVariableChanging -= Application_SystemVariableChanging;
            AcadApplication.SystemVariableChanged -= Application_SystemVariableChanged;
            LayoutManager.Current.LayoutSwitched -= Current_LayoutSwitched;
        }

        /// <summary>
        /// Default left edge lines up with the left edge of the document window.
        /// </summary>
        private double GetWindowLeftDefaultPosition()
        {
            return this.m_factoryDocument.NativeDocument.Window.GetLocation().X;
        }

        /// <summary>
        /// Default top edge puts the window at the bottom of the document window. For example, a
        /// window at Y=100 with height 800 and an indicators height of 200 gives a top of 700.
        /// </summary>
        private double GetWindowTopDefaultPosition()
        {
            var documentWindow = this.m_factoryDocument.NativeDocument.Window;
            var documentWindowLocation = documentWindow.GetLocation();
            var documentWindowSize = documentWindow.GetSize();

            // The machine window also uses the indicators window height here, so it lines up with
            // the indicators window rather than with its own height.
            return documentWindowLocation.Y + documentWindowSize.Height - m_optimizationIndicatorsWindow.Height;
        }

        /// <summary>
        /// A saved position from the preferences wins; the default position is used only when none
        /// was saved.
        /// </summary>
        internal void ShowIndicators()
        {
            if (FactoryApplication.AppPreferences.OptimizationWindowLeft != null)
            {
                m_optimizationIndicatorsWindow.Left = FactoryApplication.AppPreferences.OptimizationWindowLeft.Value;
            }
            else
            {
                m_optimizationIndicatorsWindow.Left = this.GetWindowLeftDefaultPosition();
            }

            if (FactoryApplication.AppPreferences.OptimizationWindowTop != null)
            {
                m_optimizationIndicatorsWindow.Top = FactoryApplication.AppPreferences.OptimizationWindowTop.Value;
            }
            else
            {
                m_optimizationIndicatorsWindow.Top = this.GetWindowTopDefaultPosition();
            }
            // The window is shown before the view model is initialized.
            m_optimizationIndicatorsWindow.Show();
            // The analysis mode comes from the document's meter preferences as an integer cast to
            // the enum, so both must keep the same numbering.
            m_optimizationIndicatorsWindow.ViewModel.TransportationAnalysisMode =
                (TransportationAnalysisMode)FactoryDocument.MeterPreferences.IntensityType;
            m_optimizationIndicatorsWindow.ViewModel.Initialize();
            // Focus goes back to the drawing so keyboard input keeps going to the editor, not the
            // floating window.
            m_factoryDocument.NativeDocument.Window.SetFocus();
        }

        /// <summary>
        /// Same placement rule as ShowIndicators, using the separate machine window preferences.
        /// </summary>
        internal void ShowMachineIndicators()
        {
            if (FactoryApplication.AppPreferences.MachineWindowLeft != null)
            {
                m_machineUtilizationWindow.Left = FactoryApplication.AppPreferences.MachineWindowLeft.Value;
            }
            else
            {
                m_machineUtilizationWindow.Left = this.GetWindowLeftDefaultPosition();
            }

            if (FactoryApplication.AppPreferences.MachineWindowTop != null)
            {
                m_machineUtilizationWindow.Top = FactoryApplication.AppPreferences.MachineWindowTop.Value;
            }
            else
            {
                m_machineUtilizationWindow.Top = this.GetWindowTopDefaultPosition();
            }


            m_machineUtilizationWindow.Show();
            // Initializes the indicators window's view model, which is the same instance the
            // machine window holds.
            m_optimizationIndicatorsWindow.ViewModel.Initialize();
            m_factoryDocument.NativeDocument.Window.SetFocus();
        }

        /// <summary>
        /// When no optimization is active, the windows are only hidden: no positions are saved and
        /// nothing is undone.
        /// </summary>
        internal void HideIndicators()
        {
            //window positions are saved and the analysis is stopped only while an optimization is active
            if (FactoryDatabase.IsOptimizationActive == true)
            {
                // Only one window's position is saved. If the indicators window is hidden, the
                // machine window's position is saved, even if it is hidden too.
                if (m_optimizationIndicatorsWindow.IsVisible)
                {
                    FactoryApplication.AppPreferences.OptimizationWindowLeft = m_optimizationIndicatorsWindow.Left;
                    FactoryApplication.AppPreferences.OptimizationWindowTop = m_optimizationIndicatorsWindow.Top;
                }
                else
                {
                    FactoryApplication.AppPreferences.MachineWindowLeft = m_machineUtilizationWindow.Left;
                    FactoryApplication.AppPreferences.MachineWindowTop = m_machineUtilizationWindow.Top;
                }
                FactoryApplication.SavePreferences();
                FactoryDocument.SaveMeterPreferences();

                // Station indicators are removed before the windows are hidden and the analysis is
                // stopped.
                m_machineUtilizationWindow.RemoveStationIndicators();

                //hide the indicators
                m_optimizationIndicatorsWindow.Hide();
                m_machineUtilizationWindow.Hide();

                if (m_optimizationIndicatorsWindow.ViewModel != null)
                {
                    // The analysis is stopped only when the view model belongs to this document,
                    // so another document's database is left alone.
                    if (m_optimizationIndicatorsWindow.ViewModel.FactoryDocument == FactoryDocument)
                    {
                        //have to undo changes in the database
                        m_optimizationIndicatorsWindow.ViewModel.StopAnalysis();

                        // A fresh view model replaces the stopped one, so the next analysis does
                        // not start with leftover results.
                        ResetViewModel();
                    }
                }

                BaseAnalyzeCommand.SetNodeFontWeight(FactoryDocument, false);

                m_factoryDocument.NativeDocument.Window.SetFocus();
            }
            else
            {
                if (m_optimizationIndicatorsWindow.IsVisible)
                {
                    m_optimizationIndicatorsWindow.Hide();
                }
                if (m_machineUtilizationWindow.IsVisible)
                {
                    m_machineUtilizationWindow.Hide();
                }
            }
        }

        /// <summary>
        /// Only one container may exist per document; a second call throws instead of replacing the
        /// first, which would leave its event handlers attached.
        /// </summary>
        internal static void Create(FactoryDocument factoryDoc)
        {
            var doc = factoryDoc.NativeDocument;
            if (doc.UserData.ContainsKey(UserDataKey))
            {
                throw new ArgumentException(string.Empty, "factoryDoc");
            }
            doc.UserData[UserDataKey] = new OptimizationContainer(factoryDoc);
        }

    }
}
