/*
 * Lets the user switch two point-cloud display preferences, the RealView access point indicator
 * and its label, either by answering an ON/OFF keyword prompt or by toggling from a ribbon button.
 * All four commands read the current value from the document's point-cloud preferences and pass
 * the new value to a shared static helper. The helper stores the value, refreshes the access point
 * transients, saves the preferences and then syncs the ribbon checkbox. Each command and each
 * helper method returns without doing anything when the document has no point-cloud preferences.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Ribbon;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.Models.RealDWG.Core;

using System;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Shared by the prompt commands and the ribbon commands, so both paths set the value, refresh,
    /// save and resync the ribbon in the same order.
    /// </summary>
    internal sealed class PointCloudAccessPointVisibilityHelper
    {
        /// <summary>
        /// Sets the indicator preference to newValue. With null preferences it returns before the
        /// ribbon sync, so nothing at all changes.
        /// </summary>
        public static void UpdateIndicatorOption(FactoryDocument factoryDoc, bool newValue)
        {
            if (factoryDoc.PointCloudPreferences == null)
            {
                return;
            }

            // Any exception from the setter, the transient refresh or the save is swallowed, so
            // the ribbon sync below still runs.
            try
            {
                factoryDoc.PointCloudPreferences.ShowRealViewAccessPointIndicator = newValue;

                // update the transients immediately, so the usee knows about the change before
                // the next RDB cycle occurs.
                // update transients is failing if there is no active 3D view! 
                factoryDoc.PointCloudAccessPointsManager.UpdateTransients();
                (factoryDoc.PointCloudPreferences as FactoryPreferences).Save();
            }
            catch (System.Exception)
            {                
            }

            // sync checkbox on ribbon
            RibbonUtil.UpdatePointCloudSVIndicatorRibbon();
        }

        /// <summary>
        /// Same sequence as UpdateIndicatorOption but for the label preference; the ribbon is
        /// synced through the same indicator ribbon call.
        /// </summary>
        public static void UpdateLabelOption(FactoryDocument factoryDoc, bool newValue)
        {
            if (factoryDoc.PointCloudPreferences == null)
            {
                return;
            }

            try
            {
                factoryDoc.PointCloudPreferences.ShowRealViewLabel = newValue;

                // update the transients immediately, so the usee knows about the change before
                // the next RDB cycle occurs.
                // update transients is failing if there is no active 3D view! 
                factoryDoc.PointCloudAccessPointsManager.UpdateTransients();
                (factoryDoc.PointCloudPreferences as FactoryPreferences).Save();
            }
            catch (System.Exception)
            {
            }

            // sync checkbox on ribbon
            RibbonUtil.UpdatePointCloudSVIndicatorRibbon();
        }
    }

    /// <summary>
    /// The FACT_POINTCLOUDRVINDICATOR command
    /// </summary>
    internal sealed class PointCloudAccessPointVisibilityCommand : FactoryAddinCommand
    {
        #region FIELDS

        /// <summary>
        /// Command name used both in the CommandMethod attribute and as CommandString, which the
        /// constructor sets.
        /// </summary>
        public const string COMMAND_STRING = "FACT_POINTCLOUDRVINDICATOR";

        /// <summary>
        /// Keywords offered at the prompt; the chosen keyword is compared with Key_On to get the
        /// new value.
        /// </summary>
        readonly string Key_On = "ON";
        readonly string Key_Off = "OFF";

        #endregion

        public PointCloudAccessPointVisibilityCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// NoUndoMarker means AutoCAD records no undo mark for the command; it changes preferences
        /// and transients rather than the drawing database.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("FACT",
                                                COMMAND_STRING,
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoUndoMarker)]
        public override void ACADEntryPoint()
        {
            this.Execute();
        }

        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            // Builds a keyword prompt with ON and OFF, their localized display strings and one
            // character per keyword, all in the same order as the keyword array.
            var options = AcadPromptUtil.CreatePromptOptions<PromptKeywordOptions>(Resources.PointCloudSVIndicator, new[] { Key_On, Key_Off }, new[] { Resources.PointCloudSVIndicator_On, Resources.PointCloudSVIndicator_Off }, new char[] { 'N', 'F' });

            // The prompt defaults to the current setting, so pressing Enter keeps it unchanged.
            // Like the helper, the command does nothing without point-cloud preferences.
            if (factoryDoc.PointCloudPreferences == null)
            {
                return;
            }
            options.Keywords.Default = factoryDoc.PointCloudPreferences.ShowRealViewAccessPointIndicator ? Key_On : Key_Off;
            options.AllowNone = false;

            // Any status other than OK, such as cancelling with Esc, leaves the preference
            // untouched.
            PromptResult result = factoryDoc.NativeDocument.Editor.GetKeywords(options);
            if (result.Status == PromptStatus.OK)
            {
                // For example, picking OFF, or pressing Enter while the indicator is off, gives
                // isOn false, which the helper then stores.
                bool isOn = (result.StringResult == Key_On);
                PointCloudAccessPointVisibilityHelper.UpdateIndicatorOption(factoryDoc, isOn);                
            }
        }
    }

    /// <summary>
    /// The FACT_POINTCLOUDRVLABEL command
    /// </summary>
    internal sealed class PointCloudAccessPointLabelVisibilityCommand : FactoryAddinCommand
    {
        #region FIELDS
        public const string COMMAND_STRING = "FACT_POINTCLOUDRVLABEL";
        readonly string Key_On = "ON";
        readonly string Key_Off = "OFF";

        #endregion

        public PointCloudAccessPointLabelVisibilityCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            CommandString = COMMAND_STRING;
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("FACT",
                                                COMMAND_STRING,
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoUndoMarker)]
        public override void ACADEntryPoint()
        {
            this.Execute();
        }

        /// <summary>
        /// Mirrors the indicator prompt but reads and writes the label preference; it reuses the
        /// indicator's ON/OFF display strings.
        /// </summary>
        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            var options = AcadPromptUtil.CreatePromptOptions<PromptKeywordOptions>(Resources.PointCloudSVLabel, new[] { Key_On, Key_Off }, new[] { Resources.PointCloudSVIndicator_On, Resources.PointCloudSVIndicator_Off }, new char[] { 'N', 'F' });

            if (factoryDoc.PointCloudPreferences == null)
            {
                return;
            }
            // The default follows the current label setting, e.g. ON when labels are shown.
            options.Keywords.Default = factoryDoc.PointCloudPreferences.ShowRealViewLabel ? Key_On : Key_Off;
            options.AllowNone = false;

            PromptResult result = factoryDoc.NativeDocument.Editor.GetKeywords(options);
            if (result.Status == PromptStatus.OK)
            {
                bool isOn = (result.StringResult == Key_On);
                PointCloudAccessPointVisibilityHelper.UpdateLabelOption(factoryDoc, isOn);
            }
        }
    }

    /// <summary>
    /// The FACT_POINTCLOUDRVINDICATORVISIBILITY command
    /// </summary>
    internal sealed class PointCloudAccessPointVisibilityRibbonCommand : FactoryAddinCommand
    {
        #region FIELDS
        public const string COMMAND_STRING = "FACT_POINTCLOUDRVINDICATORVISIBILITY";
        #endregion

        public PointCloudAccessPointVisibilityRibbonCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// NoHistory keeps this ribbon-driven command out of the repeat-last-command history, in
        /// addition to setting no undo mark.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("FACT",
                                                COMMAND_STRING,
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoUndoMarker |
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory)]
        public override void ACADEntryPoint()
        {
            this.Execute();
        }

        #region COMMAND

        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            if (factoryDoc.PointCloudPreferences == null)
            {
                return;
            }
            // Toggle with no prompt: if the indicator is currently shown (true), the helper
            // receives false, and vice versa.
            PointCloudAccessPointVisibilityHelper.UpdateIndicatorOption(factoryDoc, !factoryDoc.PointCloudPreferences.ShowRealViewAccessPointIndicator);
        }
        #endregion
    }

    /// <summary>
    /// The FACT_POINTCLOUDRVLABELVISIBILITY command
    /// </summary>
    internal sealed class PointCloudAccessPointLabelVisibilityRibbonCommand : FactoryAddinCommand
    {
        #region FIELDS
        public const string COMMAND_STRING = "FACT_POINTCLOUDRVLABELVISIBILITY";
        #endregion

        public PointCloudAccessPointLabelVisibilityRibbonCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            CommandString = COMMAND_STRING;
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("FACT",
                                                COMMAND_STRING,
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoUndoMarker |
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory)]
        public override void ACADEntryPoint()
        {
            this.Execute();
        }

        #region COMMAND

        protected override void OnExecute(FactoryDocument factoryDoc)
        {
            if (factoryDoc.PointCloudPreferences == null)
            {
                return;
            }
            // Same toggle for the label: a hidden label (false) becomes true.
            PointCloudAccessPointVisibilityHelper.UpdateLabelOption(factoryDoc, !factoryDoc.PointCloudPreferences.ShowRealViewLabel);
        }
        #endregion
    }
}
