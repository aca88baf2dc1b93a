/*
 * Base for an AutoCAD palette set that is built on the first Show. Subclasses supply the title and
 * the first control, and extend creation, activation, hiding and refresh through the On* hooks.
 * Visibility is stored as 1 or 0 in a FACT_<InternalName>State property of a subsection of the
 * current user profile. The StateChanged handler writes it and ShouldBeVisible reads it back.
 * IsInitialized controls the flow: Show creates and docks the set once, and later calls only
 * refresh it and make it visible.
 */
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    internal abstract class FactoryPaletteSet
    {
        /// <summary>
        /// The application name for the Application key used to store non document specific information in the AutoCAD registry
        /// </summary>
        private const string FactApplicationName = "FactApplication";

        private readonly PaletteContainer.WhichPalette m_whichPalette;
        private readonly string m_internalName;

        /// <summary>
        /// <c>true</c> to skip updating the state global variable
        /// </summary>
        private bool SkipVariableUpdate;
        /// <summary>
        /// CreatePalette copies this onto PaletteSet.Style, so a subclass must change it before the
        /// first Show.
        /// </summary>
        protected PaletteSetStyles paletteSetStyle = PaletteSetStyles.ShowPropertiesMenu | PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowCloseButton | PaletteSetStyles.UsePaletteNameAsTitleForSingle;

        protected FactoryPaletteSet(PaletteContainer.WhichPalette whichPalette, string internalName)
        {
            m_whichPalette = whichPalette;
            m_internalName = internalName;
        }

        public PaletteContainer.WhichPalette WhichPalette { get { return m_whichPalette; } }
        public string InternalName { get { return m_internalName; } }

        /// <summary>
        /// When this is Guid.Empty, CreatePalette uses the PaletteSet constructor that takes no id.
        /// A subclass sets it in its constructor to get the variant that persists size and
        /// location.
        /// </summary>
        protected Guid PaletteSetId { get; set; }
        /// <summary>
        /// For example, InternalName FactoryBrowser gives FACT_FactoryBrowserState. The fixed
        /// prefix and suffix mean the name is never empty, so HasStateVariable is true for every
        /// instance.
        /// </summary>
        public string StateVariableName { get { return string.Concat("FACT_", InternalName, "State"); } }

        protected abstract string DisplayName { get; }

        protected virtual Autodesk.AutoCAD.Windows.DockSides InitialDockState { get { return DockSides.Left; } }

        protected void CreatePalette(Document document)
        {
            if (IsInitialized) return;
            if (PaletteSetId == Guid.Empty)
            {
                PaletteSet = new PaletteSet(DisplayName);
            }
            else
            {
                // Initialize the browser palette set if it hasn't been initialized yet.  Give it a GUID so the size and location can be stored in the settings manager.
                PaletteSet = new PaletteSet(DisplayName, "FACT_RestoreBrowser", PaletteSetId);
            }
            PaletteSet.Name = DisplayName;
            PaletteSet.Style = paletteSetStyle;

            var ctrl = CreateDefaultPaletteControl();
            // Palette keeps the first palette added, which OnCreatePalette overrides can rename or
            // use.
            Palette = PaletteSet.Add(DisplayName, ctrl);
            
            // Hook up state change event handlers
            if (HasStateVariable())
            {
                PaletteSet.StateChanged += (sender, e) =>
                {
                    // Show records 1. Hide runs OnPaletteHide first and then records 0, unless a
                    // temporary hide is in progress. ThemeChange is ignored, and any other state
                    // throws.
                    switch (e.NewState)
                    {
                        case StateEventIndex.Show:
                            UpdateStateVariable(true);
                            break;
                        case StateEventIndex.Hide:
                            OnPaletteHide();
                            if (SkipVariableUpdate) return;
                            UpdateStateVariable(false);
                            break;
                        case StateEventIndex.ThemeChange:
                            break;
                        default: throw new ArgumentOutOfRangeException("e");
                    }
                };
            }

            PaletteSet.PaletteActivated += PaletteSet_PaletteActivated;

            // IsInitialized is still false here, so a hook that called Refresh or Show would
            // re-enter CreatePalette.
            OnCreatePalette();

            // State changed may be raised before the palette is initialized, which leaves the state variable un-set.
            // Now explicitly write the visibility to the state variable.
            UpdateStateVariable(true);

            IsInitialized = true;
        }

        protected abstract Control CreateDefaultPaletteControl();

        public bool HasStateVariable()
        {
            return !string.IsNullOrEmpty(StateVariableName);
        }

        /// <summary>Check if a palette should be visible.</summary>
        internal bool ShouldBeVisible()
        {
            // Reads back the value that UpdateStateVariable stores: 1 means visible and any other
            // stored number means hidden. A missing subsection or property also means visible.
            using (var cfgRoot = Application.UserConfigurationManager.OpenCurrentProfile())
            {
                if (cfgRoot.ContainsSubsection(FactApplicationName))
                {
                    using (var cfgApp = cfgRoot.OpenSubsection(FactApplicationName))
                    {
                        // By default the visibility is set to true, but if the state variable has a value set to it, use it
                        if (cfgApp.Contains(StateVariableName))
                        {
                            return (int)cfgApp.ReadProperty(StateVariableName, 0) == 1;
                        }
                    }
                }
            }
            return true;
        }

        private void UpdateStateVariable(bool visible)
        {
            if (HasStateVariable())
            {
                using (var cfgRoot = Application.UserConfigurationManager.OpenCurrentProfile())
                {
                    // Creates the subsection on the first write so the property has somewhere to
                    // go.
                    using (var cfgApp = cfgRoot.ContainsSubsection(FactApplicationName) ? cfgRoot.OpenSubsection(FactApplicationName) : cfgRoot.CreateSubsection(FactApplicationName))
                    {
                        object state = visible ? 1 : 0;
                        cfgApp.WriteProperty(StateVariableName, state);
                    }
                }
            }
        }

        private void PaletteSet_PaletteActivated(object sender, PaletteActivatedEventArgs e)
        {
            OnPaletteActivated(e);
        }

        public void Refresh(Document document)
        {
            // Before creation, a non-null document triggers Show, which builds and displays the
            // set, and OnRefresh still runs afterwards. With a null document the set stays unbuilt
            // and only OnRefresh sees the null.
            if (!IsInitialized && document != null) Show(document);
            OnRefresh(document);
        }

        protected virtual void OnCreatePalette()
        {
        }

        protected virtual void OnPaletteActivated(PaletteActivatedEventArgs e)
        {
        }

        protected virtual void OnPaletteHide()
        {
        }

        protected virtual void OnRefresh(Document document)
        {
        }

        internal void Show(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            if (!IsInitialized)
            {
                CreatePalette(document);
                // The first display goes through PaletteSetUtility with InitialDockState; later
                // shows only set Visible.
                PaletteSetUtility.ShowPaletteSet(PaletteSet, InitialDockState);
            }
            else
            {
                // If already initialized, refresh the palette and set visible
                Refresh(document);
                PaletteSet.Visible = true;
            }
        }

        internal void Hide(bool temporary = false)
        {
            // Does nothing before creation, since PaletteSet is still null.
            if (!IsInitialized) return;

            if (temporary) SkipVariableUpdate = true;
            try
            {
                PaletteSet.Visible = false;
            }
            finally
            {
                SkipVariableUpdate = false;
            }
        }

        internal void ToggleVisibility(Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            if (!IsInitialized || !PaletteSet.Visible)
            {
                Show(document);
            }
            else
            {
                Hide(false);
            }
        }

        public bool IsInitialized { get; private set; }
        public PaletteSet PaletteSet { get; private set; }
        public Palette Palette { get; private set; }

    }
}
