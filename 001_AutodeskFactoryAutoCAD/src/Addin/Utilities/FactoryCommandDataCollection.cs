/*
 * Builds one process-wide table of Factory commands, keyed by the command name. Each entry records
 * the internal command to run, a help topic and the ribbon button IDs that load it. The private
 * constructor fills the table once through two AddCommand overloads. Those overloads differ only
 * in whether a single ribbon ID or an array is given. Callers reach the table through
 * Instance.MapCommands.
 */
using System.Collections.Generic;

namespace Autodesk.Factory.AutoCAD.Addin.Utilities
{
    /// <summary>
    /// Acts as a singleton: its only constructor is private, and the single instance is created
    /// when the type is initialized.
    /// </summary>
    public class FactoryCommandDataCollection
    {
        /// <summary>
        /// Each call adds one entry. An empty string stands for "none" for the internal name, help
        /// topic or ribbon ID.
        /// </summary>
        private FactoryCommandDataCollection()
        {
            AddCommand("FACT_PointCloudReCap", "PointCloudReCapCommand", "FACT_POINTCLOUDAUTODESKRECAP", "PointCloudReCap");
            AddCommand("POINTCLOUDATTACH", "PointCloudAttachCommand", "FACT_POINTCLOUDATTACH", "PointCloudAttach");
            // Uses the array overload so that this command is linked to two ribbon button IDs.
            AddCommand("FACT_LayoutBrowser", "LayoutBrowserCommand", "FACT_LayoutBrowser", new string[] { "Palettes", "LayoutBrowserPalette" });
            AddCommand("FACT_AssetBrowser", "AssetBrowserCommand", "FACT_AssetBrowser", new string[] { "Palettes", "AssetBrowserPalette" });
            // An empty ribbon ID still produces a one-element array holding an empty string, not
            // an empty array.
            AddCommand("FACT_AssetChaining", "AssetChainingCommand", "FACT_AssetChaining", "");
            // An empty internal name gives the entry no internal command to run.
            AddCommand("FACT_AssetChainingPromptForFamily", "", "FACT_AssetChainingPromptForFamily", "");
            AddCommand("FACT_ConvertChain", "ConvertAssetChainCommand", "FACT_ConvertChain", "ConvertAssetChain");
            AddCommand("FACT_AssetChainBuilder", "AssetChainBuilderCommand", "FACT_AssetChainBuilder", "AssetChainBuilder");
            AddCommand("FACT_DataModelBrowser", "DataModelBrowserCommand", "FACT_DataModelBrowser", "");
            AddCommand("FACT_FactoryBrowser", "ResourceBrowserCommand", "FACT_FactoryBrowser", "FactoryBrowserPalette");
            AddCommand("FACT_BlockBrowser", "BlockBrowserCommand", "FACT_BlockBrowser", "BlockBrowser");
            AddCommand("FACT_CreateStation", "CreateResourceCommand", "FACT_CreateStation", "CreateStation");
            // Several commands share a help topic; here editing, deleting and copying a station
            // all use the create-station topic.
            AddCommand("FACT_EditStation", "EditResourceCommand", "FACT_CreateStation", "");
            AddCommand("FACT_Properties", "ResourcePropertyPaletteCommand", "FACT_Properties", "Properties");
            AddCommand("FACT_DeleteStation", "ResourceDeleteCommand", "FACT_CreateStation", "");
            AddCommand("FACT_CopyStation", "ResourceCopyCommand", "FACT_CreateStation", "");
            AddCommand("FACT_OpenInInventor", "SendToInventorCommand", "FACT_SendToInventor", "OpenInInventor");
            AddCommand("FACT_OpenInNavisworks", "SendToNavisworksCommand", "FACT_SyncNavisworks", "OpenInNavisworks");

            AddCommand("FACT_BatchExplode", "BatchExplodeCommand", "FACT_BatchExplode", "BatchExplode");
            AddCommand("FACT_BatchPublish", "BatchPublishCommand", "FACT_BatchPublish", "BatchPublish");

            AddCommand("FACT_CreateRouting", "CreatePartPathCommand", "FACT_CreateRouting", "CreateRouting");
            AddCommand("Fact_RedefinePath", "RedefinePathCommand", "Fact_RedefinePath", "");

            AddCommand("FACT_AssetInstance", "AssetInstanceCommand", "FACT_AssetInstance", "");
            AddCommand("FACT_AssetVariantReplacement", "AssetReplaceVariantCommand", "FACT_AssetVariantReplacement", "");

            AddCommand("FACT_DefineProduct", "DefineProductPartCommand", "FACT_DefineProduct", "CreateProduct");
            AddCommand("FACT_DeleteProduct", "DeleteProductPartCommand", "FACT_DefineProduct", "");

            AddCommand("FACT_DefineOperation", "DefineOperationCommand", "FACT_DefineOperation", "");
            AddCommand("FACT_DeleteOperation", "DeleteOperationCommand", "FACT_DefineOperation", "");

            AddCommand("FACT_TransportationAnalyze", "TransportationAnalyzeCommand", "FACT_TransportationAnalyze", "FactAnalysis");
            AddCommand("FACT_MachineUtilizationAnalyze", "MachineUtilizationAnalyzeCommand", "FACT_MachineUtilizationAnalyze", "ID_Machine");
            AddCommand("FACT_AnalyzeReport", "OptimizationReportCommand", "FACT_AnalyzeReport", "Report");

            AddCommand("FACT_ImportData", "ImportDataCommand", "FACT_ImportData", "ImportData");
            AddCommand("FACT_ImportFactoryData", "ImportFactoryDataCommand", "FACT_ImportFactoryData", "ImportFactoryData");
            AddCommand("FACT_ExportData", "ExportDataCommand", "FACT_ExportData", "ExportData");
            AddCommand("FACT_ExportFactoryData", "ExportFactoryDataCommand", "FACT_ExportFactoryData", "ExportFactoryData");

            AddCommand("FACT_EnterAssetBuilder", "EnterAssetBuilderCommand", "FACT_EnterAssetBuilder", "EnterAssetBuilder");
            AddCommand("FACT_FinishAssetBuilder", "CloseAssetBuilderCommand", "FACT_FinishAssetBuilder", "FactoryAsset_CloseAssetBuilder");
            AddCommand("FACT_AssetProperties", "AssetPropertiesCommand", "FACT_AssetProperties", "FactAuthor_AssetProperties");
            AddCommand("FACT_Associate3D", "Associate3dCommand", "FACT_Associate3D", "FactoryPublish_Associate3D");
            AddCommand("FACT_Validate3D", "Validate3dCommand", "FACT_Validate3D", "Validate3DModel");
            // This command has no internal name but keeps a help topic and a ribbon button.
            AddCommand("FACT_Move3D", "", "FACT_Move3D", "Gizmo_Move");
            AddCommand("FACT_Rotate3D", "", "FACT_Rotate3D", "Gizmo_Rotate");

            AddCommand("FACT_LandingPlane", "DefineLandingPlaneCommand", "FACT_LandingPlane", "LandingPlane");

            AddCommand("FACT_EDITBLOCK", "EditBlockCommand", "FACT_EDITBLOCK", "EditBlock");

            AddCommand("FACT_PublishAsset", "PublishAssetCommand", "FACT_PublishAsset", "PublishAsset");
            AddCommand("FACT_UpdateAssets", "RefreshAssetsCommand", "FACT_UpdateAssets", "UpdateAssets");
            AddCommand("FACT_ReplaceWithAsset", "ReplaceWithAssetCommand", "FACT_ReplaceWithAsset", "ReplaceWithAsset");

            // The five social and community links all map to the same internal command and differ
            // only in key, help topic and ribbon ID.
            AddCommand("FACT_OpenFacebook", "GettingStartedCommand", "FACT_OPENFACEBOOK", "Facebook");
            AddCommand("FACT_OpenTwitter", "GettingStartedCommand", "FACT_OPENTWITTER", "Twitter");
            AddCommand("FACT_OpenYouTube", "GettingStartedCommand", "FACT_OPENYOUTUBE", "YouTube");
            AddCommand("FACT_OpenDiscussionForum", "GettingStartedCommand", "FACT_OPENDISCUSSIONFORUM", "DicussionForum");
            AddCommand("FACT_OpenIdeaStation", "GettingStartedCommand", "FACT_OPENIDEASTATION", "IdeaStation");

            AddCommand("FACT_Help", "FactoryHelpCommand", "FACT_AUTOCAD_HELP", "FactoryHelp");
            // An empty help topic means the command has no help entry.
            AddCommand("FACT_SendFeedback", "SendFeedbackCommand", "", "");
            AddCommand("FACT_Whatsnew", "FactoryWhatsnewCommand", "HID_FACTORY_WHATSNEW", "FactoryWhatsNew");
            AddCommand("FACT_About", "FactoryAboutCommand", "", "");

            // Two keys, the on and off commands, map to the same internal command and help topic.
            AddCommand("FACT_CONNECTORON", "SnapToConnectorCommand", "FACT_Connect", "");
            AddCommand("FACT_CONNECTOROFF", "SnapToConnectorCommand", "FACT_Connect", "");
            // One command is linked to both the snap-on and snap-off ribbon buttons.
            AddCommand("FACT_CSNAP", "ConnectorSettingCommand", "FACT_Connect", new string[] { "SnapOptionOn", "SnapOptionOff" });
            AddCommand("FACT_Connect", "ConnectorConnectCommand", "FACT_Connect", "FactConnect");

            AddCommand("FACT_POINTCLOUDRV", "", "FACT_POINTCLOUDRV", "RealViewIndicatorGroup");
            AddCommand("FACT_POINTCLOUDRVINDICATOR", "PointCloudAccessPointVisibilityCommand", "FACT_POINTCLOUDRVINDICATOR", "RealViewIndicator");
            AddCommand("FACT_POINTCLOUDRVLABEL", "PointCloudAccessPointLabelVisibilityCommand", "FACT_POINTCLOUDRVLABEL", "RealViewLabel");
            // Different commands can reference the same ribbon ID, so that ID maps back to more
            // than one entry.
            AddCommand("FACT_POINTCLOUDRVINDICATORVISIBILITY", "PointCloudAccessPointVisibilityRibbonCommand", "FACT_POINTCLOUDRVINDICATORVISIBILITY", "RealViewIndicator");
            AddCommand("FACT_POINTCLOUDRVLABELVISIBILITY", "PointCloudAccessPointLabelVisibilityRibbonCommand", "FACT_POINTCLOUDRVLABELVISIBILITY", "RealViewLabel");

            AddCommand("FACT_AssetPropertyReport", "ExportPropertiesCommand", "FACT_AssetPropertyReport", "ExportProperties");
            AddCommand("FACT_ImportPropertyReport", "ImportPropertiesCommand", "FACT_ImportPropertyReport", "ImportProperties");

            AddCommand("FACT_InstanceSearch", "AssetInstanceSearchCommand", "FACT_InstanceSearch", "InstanceSearch");

            AddCommand("FACT_SelectSameAsset", "SelectSameAssetCommand", "FACT_SelectSameAsset", "");
            AddCommand("FACT_SelectSameConfiguration", "SelectSameConfigurationCommand", "FACT_SelectSameConfiguration", "");

            AddCommand("FACT_CREATEPROCESSMODEL", "", "FACT_CREATEPROCESSMODEL", "CreateProcessAnalysisModel");

        }

        /// <summary>
        /// Wraps a single ribbon ID in a one-element array. Dictionary.Add throws on a duplicate
        /// command name, which would make type initialization fail.
        /// </summary>
        private void AddCommand(string commandName, string commandInternalName, string helpTopic, string ribbonId)
        {
            mMapCommands.Add(commandName,
                new FactoryCommandData()
                {
                    CommandName = commandName,
                    CommandInternalName = commandInternalName,
                    HelpTopic = helpTopic,
                    RibbonButtonIds = new string[] { ribbonId }
                }
                );
        }

        /// <summary>
        /// Stores the given array reference itself, so later changes to that array show up in the
        /// entry.
        /// </summary>
        private void AddCommand(string commandName, string commandInternalName, string helpTopic, string[] ribbonIds)
        {
            FactoryCommandData cd = new FactoryCommandData();
            cd.CommandName = commandName;
            cd.CommandInternalName = commandInternalName;
            cd.HelpTopic = helpTopic;
            cd.RibbonButtonIds = ribbonIds;

            mMapCommands.Add(commandName, cd);
        }

        /// <summary>
        /// Keys are compared with the default ordinal, case-sensitive string comparer, so
        /// "Fact_RedefinePath" and "FACT_..." names do not clash by case.
        /// </summary>
        private Dictionary<string, FactoryCommandData> mMapCommands = new Dictionary<string, FactoryCommandData>();
        /// <summary>
        /// Returns the live dictionary, not a copy, so callers that change it change the shared
        /// table.
        /// </summary>
        public Dictionary<string, FactoryCommandData> MapCommands
        {
            get
            {
                return mMapCommands;
            }
        }

        /// <summary>
        /// Created on type initialization, after the instance field initializer and the constructor
        /// body have filled the dictionary.
        /// </summary>
        private static readonly FactoryCommandDataCollection s_instance = new FactoryCommandDataCollection();
        public static FactoryCommandDataCollection Instance
        {
            get
            {
                return s_instance;
            }
        }
    }

}
