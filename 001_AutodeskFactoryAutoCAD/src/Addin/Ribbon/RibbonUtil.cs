using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Windows;

namespace Autodesk.Factory.AutoCAD.Addin.Ribbon
{
    /// <summary>
    /// The add-in's ribbon: its tab, with a button for each command view model of the add-in, and the asset builder tab
    /// with the asset builder's commands, shown only while the active drawing is in the asset builder. The connector
    /// snap and point cloud access point buttons are toggles that follow the settings they switch.
    /// </summary>
    internal static class RibbonUtil
    {
        public const string FactoryTabId = "FACTAPPLICATION.FactoryTab";
        private const string AssetBuilderTabId = "FACTAPPLICATION.AssetBuilderTab";

        /// <summary>The commands on the asset builder tab; those of its publish panel last.</summary>
        private static readonly string[] AssetBuilderCommands = { "FACT_Associate3D", "FACT_Validate3D", "FACT_Move3D", "FACT_Rotate3D", "FACT_LandingPlane" };
        private static readonly string[] AssetBuilderPublishCommands = { "FACT_PublishAsset", "FACT_FinishAssetBuilder" };

        private const string SnapOnId = "SnapOptionOn";
        private const string SnapOffId = "SnapOptionOff";
        private const string RealViewIndicatorId = "RealViewIndicator";
        private const string RealViewLabelId = "RealViewLabel";

        /// <summary>
        /// Adds the add-in's tab and the (hidden) asset builder tab to the ribbon, once; nothing while the host has no
        /// ribbon.
        /// </summary>
        public static void InitializeRibbon()
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            if (ribbon == null || ribbon.FindTab(FactoryTabId) != null)
                return;

            var factoryPanel = new RibbonPanelSource { Title = Resources.ProductNameCaption };
            var assetBuilderPanel = new RibbonPanelSource { Title = Resources.RibbonTab_AssetBuilder_Title };
            var publishPanel = new RibbonPanelSource { Title = Resources.Ribbon_AssetBuilder_PublishPanel };
            foreach (dynamic viewModel in CreateCommandViewModels())
            {
                string command = viewModel.CommandString;
                RibbonPanelSource panel = Contains(AssetBuilderPublishCommands, command) ? publishPanel
                    : Contains(AssetBuilderCommands, command) ? assetBuilderPanel : factoryPanel;
                panel.Items.Add(CreateButton(viewModel));
            }

            var connectorsPanel = new RibbonPanelSource { Title = Resources.Connector_Option_Title };
            connectorsPanel.Items.Add(CreateToggleButton(SnapOnId, Resources.Connector_On, Resources.ConnectorOptionEnable_Tooltip, SnapToConnectorOnCommand.COMMAND_STRING));
            connectorsPanel.Items.Add(CreateToggleButton(SnapOffId, Resources.Connector_Off, Resources.ConnectorOptionEnable_Tooltip, SnapToConnectorOffCommand.COMMAND_STRING));
            factoryPanel.Items.Add(CreateToggleButton(RealViewIndicatorId, Resources.PointCloudSVIndicator, Resources.PointCloudSVIndicator, PointCloudAccessPointVisibilityRibbonCommand.COMMAND_STRING));
            factoryPanel.Items.Add(CreateToggleButton(RealViewLabelId, Resources.PointCloudSVLabel, Resources.PointCloudSVLabel, PointCloudAccessPointLabelVisibilityRibbonCommand.COMMAND_STRING));

            var factoryTab = new RibbonTab { Id = FactoryTabId, Title = Resources.ProductNameCaption };
            factoryTab.Panels.Add(new RibbonPanel { Source = factoryPanel });
            factoryTab.Panels.Add(new RibbonPanel { Source = connectorsPanel });
            ribbon.Tabs.Add(factoryTab);

            var assetBuilderTab = new RibbonTab { Id = AssetBuilderTabId, Title = Resources.RibbonTab_AssetBuilder_Title, IsVisible = false };
            assetBuilderTab.Panels.Add(new RibbonPanel { Source = assetBuilderPanel });
            assetBuilderTab.Panels.Add(new RibbonPanel { Source = publishPanel });
            ribbon.Tabs.Add(assetBuilderTab);

            UpdateRibbons();
        }

        public static void ActivateFactoryRibbonTab()
        {
            RibbonTab tab = ComponentManager.Ribbon?.FindTab(FactoryTabId);
            if (tab != null)
                tab.IsActive = true;
        }

        public static void HideAssetBuilderTab()
        {
            RibbonTab tab = AssetBuilderEnvironmentHelper.AssetBuilderRibbonTab;
            if (tab != null && tab.IsVisible)
                tab.IsVisible = false;
        }

        /// <summary>Checks the connector snap button that matches the snap setting.</summary>
        public static void UpdateConnectorsRibbon()
        {
            bool snapOn = FactoryApplication.AppPreferences.SnapToConnector;
            SetChecked(SnapOnId, snapOn);
            SetChecked(SnapOffId, !snapOn);
        }

        /// <summary>Checks the point cloud access point buttons as the active drawing shows its access points and labels.</summary>
        public static void UpdatePointCloudSVIndicatorRibbon()
        {
            SetChecked(RealViewIndicatorId, FactoryAddin.RibbonViewModel.IsSVIndicatorChecked);
            SetChecked(RealViewLabelId, FactoryAddin.RibbonViewModel.IsSVLabelChecked);
        }

        /// <summary>
        /// Brings the whole ribbon up to the active drawing: the asset builder tab is shown (and made current) in the
        /// asset builder and hidden out of it, the toggles follow their settings and the buttons ask again whether they
        /// can run.
        /// </summary>
        public static void UpdateRibbons()
        {
            if (ComponentManager.Ribbon == null)
                return;

            if (AssetBuilderRule.ShowAssetBuilderTab)
                AssetBuilderEnvironmentHelper.ActiveAssetBuilderTab();
            else
                HideAssetBuilderTab();

            UpdateConnectorsRibbon();
            UpdatePointCloudSVIndicatorRibbon();
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>One of each command view model the add-in holds (each class deriving from CommandViewModel).</summary>
        private static IEnumerable<object> CreateCommandViewModels()
        {
            return typeof(RibbonUtil).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && t.BaseType != null && t.BaseType.IsGenericType
                            && t.BaseType.GetGenericTypeDefinition() == typeof(CommandViewModel<>)
                            && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(Activator.CreateInstance);
        }

        private static RibbonButton CreateButton(dynamic viewModel)
        {
            string command = viewModel.CommandString;
            return new RibbonButton
            {
                Id = GetButtonId(command),
                Name = viewModel.Name,
                Text = viewModel.Title,
                ShowText = viewModel.ShowText,
                ShowImage = true,
                Image = viewModel.SmallIcon,
                LargeImage = viewModel.LargeIcon,
                Size = viewModel.Size,
                Orientation = viewModel.Orientation,
                KeyTip = viewModel.KeyTip,
                ToolTip = new RibbonToolTip { Title = viewModel.Title, Content = viewModel.Content, ExpandedContent = viewModel.ExpandedContent },
                CommandHandler = (ICommand)viewModel,
                CommandParameter = viewModel.CommandParameter,
            };
        }

        /// <summary>A toggle that runs its command in the active drawing; its check follows the setting the command changes.</summary>
        private static RibbonToggleButton CreateToggleButton(string id, string text, string toolTip, string command)
        {
            return new RibbonToggleButton
            {
                Id = id,
                Text = text,
                ShowText = true,
                ToolTip = new RibbonToolTip { Title = text, Content = toolTip },
                CommandHandler = new SendStringToExecuteCommandHandler(),
                CommandParameter = "_" + command + " ",
            };
        }

        /// <summary>The id the help and the other ribbon code know the command's button by (see FactoryCommandDataCollection).</summary>
        private static string GetButtonId(string command)
        {
            FactoryCommandData data = FactoryCommandDataCollection.Instance.MapCommands
                .Where(kvp => string.Equals(kvp.Key, command, StringComparison.OrdinalIgnoreCase)).Select(kvp => kvp.Value).FirstOrDefault();
            return data?.RibbonButtonIds.FirstOrDefault(id => !string.IsNullOrEmpty(id)) ?? command;
        }

        private static bool Contains(string[] commands, string command)
        {
            return commands.Any(c => string.Equals(c, command, StringComparison.OrdinalIgnoreCase));
        }

        private static void SetChecked(string id, bool isChecked)
        {
            if (ComponentManager.Ribbon?.FindItem(id, false, true) is RibbonToggleButton button && button.IsChecked != isChecked)
                button.IsChecked = isChecked;
        }
    }
}
