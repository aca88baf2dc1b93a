/*
 * Controls the snap-to-connector preference. FACT_CSNAP prompts for ON or OFF, with the current
 * setting as the default keyword. FACT_CONNECTORON and FACT_CONNECTOROFF set fixed values through
 * SnapToConnectorCommand. All three route the new value through
 * ConnectorsOptionHelper.UpdateOption, which stores it, saves the preferences and refreshes the
 * connectors ribbon only when the value changes.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Ribbon;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class ConnectorsOptionHelper
    {
        /// <summary>
        /// Calling this with the current value does nothing, so preferences are not saved and the
        /// ribbon is not refreshed.
        /// </summary>
        public static void UpdateOption(bool newValue)
        {
            if (FactoryApplication.AppPreferences.SnapToConnector != newValue)
            {
                FactoryApplication.AppPreferences.SnapToConnector = newValue;
                FactoryApplication.SavePreferences();
                RibbonUtil.UpdateConnectorsRibbon();
            }
        }
    }

    internal sealed class ConnectorSettingCommand : AddinCommand
    {
        public const string COMMAND_STRING = "FACT_CSNAP";

        /// <summary>
        /// These keyword strings double as the default keyword and as the value compared against
        /// the prompt result.
        /// </summary>
        private readonly string Key_On = "ON";
        private readonly string Key_Off = "OFF";

        public ConnectorSettingCommand()
        {
            CommandString = COMMAND_STRING;
        }

        [CommandMethod(COMMAND_STRING)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        protected override void OnExecute(Document doc)
        {
            // The ON and OFF keywords are passed to the helper, each paired with a resource
            // display string and one character.
            PromptKeywordOptions options = AcadPromptUtil.CreatePromptOptions<PromptKeywordOptions>(Properties.Resources.Connector_Message,
                    new string[] { Key_On, Key_Off },
                    new string[] { Properties.Resources.Connector_On, Properties.Resources.Connector_Off },
                    new char[] { 'N', 'F' });
            // The current preference is shown as the default keyword.
            options.Keywords.Default = FactoryApplication.AppPreferences.SnapToConnector ? Key_On : Key_Off;
            options.AllowNone = false;

            PromptResult pr = doc.Editor.GetKeywords(options);

            // Any status other than OK, such as a cancel, leaves the preference untouched. Only an
            // exact ON result turns snapping on.
            if (pr.Status == PromptStatus.OK)
            {
                ConnectorsOptionHelper.UpdateOption(pr.StringResult == Key_On);
            }
        }
    }

    /// <summary>
    /// Base for the fixed-value commands. On is set once by the constructor and passed unchanged to
    /// UpdateOption on every run.
    /// </summary>
    internal class SnapToConnectorCommand : AddinCommand
    {
        public SnapToConnectorCommand(bool snapOn)
        {
            On = snapOn;
        }

        private bool On { get; set; }

        protected override void OnExecute(Document mdiActiveDocument)
        {
            ConnectorsOptionHelper.UpdateOption(On);
        }
    }

    internal class SnapToConnectorOnCommand : SnapToConnectorCommand, IUICommand
    {
        public SnapToConnectorOnCommand() : base(true)
        {
            CommandString = COMMAND_STRING;
        }

        public const string COMMAND_STRING = "FACT_CONNECTORON";

        [CommandMethod(COMMAND_STRING)]
        public override void ACADEntryPoint()
        {
            Execute();
        }
    }

    internal class SnapToConnectorOffCommand : SnapToConnectorCommand, IUICommand
    {
        public SnapToConnectorOffCommand() : base(false)
        {
            CommandString = COMMAND_STRING;
        }

        public const string COMMAND_STRING = "FACT_CONNECTOROFF";



        [CommandMethod(COMMAND_STRING)]
        public override void ACADEntryPoint()
        {
            Execute();
        }
    }
}
