namespace Autodesk.Factory.AutoCAD.Addin.Properties {
    public partial class Resources {
        
        public static string CommandProperty_IdeaStationUriCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_IdeaStationUriCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_IdeaStationUriCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_IdeaStationUriCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_IdeaStationUriCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_IdeaStationUriCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_IdeaStationUriCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_IdeaStationUriCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportDataCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_ImportDataCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportDataCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_ImportDataCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportDataCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_ImportDataCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportDataCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_ImportDataCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportDataCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ImportDataCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportDataCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ImportDataCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportDataCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_ImportDataCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportFactoryDataCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_ImportFactoryDataCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportFactoryDataCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_ImportFactoryDataCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportFactoryDataCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_ImportFactoryDataCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportFactoryDataCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_ImportFactoryDataCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportFactoryDataCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ImportFactoryDataCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportFactoryDataCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ImportFactoryDataCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportFactoryDataCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_ImportFactoryDataCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportPropertiesCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_ImportPropertiesCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportPropertiesCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_ImportPropertiesCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportPropertiesCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_ImportPropertiesCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportPropertiesCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_ImportPropertiesCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportPropertiesCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ImportPropertiesCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportPropertiesCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ImportPropertiesCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ImportPropertiesCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_ImportPropertiesCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_LayoutBrowserCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_LayoutBrowserCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_LayoutBrowserCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_LayoutBrowserCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_LayoutBrowserCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_LayoutBrowserCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_LayoutBrowserCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_LayoutBrowserCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_LayoutBrowserCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_LayoutBrowserCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_LayoutBrowserCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_LayoutBrowserCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_LayoutBrowserCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_LayoutBrowserCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_MachineUtilizationAnalyzeCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_MachineUtilizationAnalyzeCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_MachineUtilizationAnalyzeCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_MachineUtilizationAnalyzeCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_MachineUtilizationAnalyzeCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_MachineUtilizationAnalyzeCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_MachineUtilizationAnalyzeCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_MachineUtilizationAnalyzeCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_MachineUtilizationAnalyzeCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_MachineUtilizationAnalyzeCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_MachineUtilizationAnalyzeCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_MachineUtilizationAnalyzeCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_MachineUtilizationAnalyzeCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_MachineUtilizationAnalyzeCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_OpenDiscussionForumCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_OpenDiscussionForumCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_OpenDiscussionForumCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_OpenDiscussionForumCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_OpenDiscussionForumCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_OpenDiscussionForumCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_OpenDiscussionForumCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_OpenDiscussionForumCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_OpenDiscussionForumCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_OpenDiscussionForumCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_OpenDiscussionForumCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_OpenDiscussionForumCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_OpenDiscussionForumCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_OpenDiscussionForumCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_OptimizationReportCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_OptimizationReportCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_OptimizationReportCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_OptimizationReportCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_OptimizationReportCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_OptimizationReportCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_OptimizationReportCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_OptimizationReportCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_OptimizationReportCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_OptimizationReportCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_OptimizationReportCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_OptimizationReportCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_OptimizationReportCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_OptimizationReportCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_PointCloudAttachCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_PointCloudAttachCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_PointCloudAttachCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_PointCloudAttachCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_PointCloudAttachCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_PointCloudAttachCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_PointCloudAttachCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_PointCloudAttachCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_PointCloudAttachCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_PointCloudAttachCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_PointCloudAttachCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_PointCloudAttachCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_PointCloudAttachCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_PointCloudAttachCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_PointCloudReCapCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_PointCloudReCapCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_PointCloudReCapCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_PointCloudReCapCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_PointCloudReCapCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_PointCloudReCapCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_PointCloudReCapCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_PointCloudReCapCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_PointCloudReCapCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_PointCloudReCapCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_PointCloudReCapCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_PointCloudReCapCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_PointCloudReCapCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_PointCloudReCapCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_PublishAssetCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_PublishAssetCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_PublishAssetCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_PublishAssetCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_PublishAssetCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_PublishAssetCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_PublishAssetCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_PublishAssetCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_PublishAssetCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_PublishAssetCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_PublishAssetCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_PublishAssetCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_PublishAssetCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_PublishAssetCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_RealViewIndicatorGroupCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_RealViewIndicatorGroupCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_RealViewIndicatorGroupCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_RealViewIndicatorGroupCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_RealViewIndicatorGroupCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_RealViewIndicatorGroupCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_RealViewIndicatorGroupCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_RealViewIndicatorGroupCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_RealViewIndicatorGroupCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_RealViewIndicatorGroupCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_RealViewIndicatorGroupCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_RealViewIndicatorGroupCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_RealViewIndicatorGroupCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_RealViewIndicatorGroupCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_RefreshAssetsCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_RefreshAssetsCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_RefreshAssetsCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_RefreshAssetsCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_RefreshAssetsCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_RefreshAssetsCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_RefreshAssetsCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_RefreshAssetsCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_RefreshAssetsCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_RefreshAssetsCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_RefreshAssetsCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_RefreshAssetsCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_RefreshAssetsCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_RefreshAssetsCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_ResourceBrowserCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_ResourceBrowserCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_ResourceBrowserCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_ResourceBrowserCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_ResourceBrowserCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_ResourceBrowserCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_ResourceBrowserCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_ResourceBrowserCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_ResourceBrowserCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ResourceBrowserCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ResourceBrowserCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ResourceBrowserCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ResourceBrowserCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_ResourceBrowserCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_ResourcePropertyPaletteCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_ResourcePropertyPaletteCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_ResourcePropertyPaletteCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_ResourcePropertyPaletteCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_ResourcePropertyPaletteCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_ResourcePropertyPaletteCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_ResourcePropertyPaletteCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_ResourcePropertyPaletteCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_ResourcePropertyPaletteCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ResourcePropertyPaletteCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ResourcePropertyPaletteCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ResourcePropertyPaletteCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ResourcePropertyPaletteCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_ResourcePropertyPaletteCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_SendToInventorCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_SendToInventorCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_SendToInventorCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_SendToInventorCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_SendToInventorCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_SendToInventorCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_SendToInventorCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_SendToInventorCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_SendToInventorCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_SendToInventorCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_SendToInventorCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_SendToInventorCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_SendToInventorCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_SendToInventorCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_SendToNavisworksCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_SendToNavisworksCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_SendToNavisworksCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_SendToNavisworksCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_SendToNavisworksCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_SendToNavisworksCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_SendToNavisworksCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_SendToNavisworksCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_SendToNavisworksCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_SendToNavisworksCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_SendToNavisworksCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_SendToNavisworksCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_SendToNavisworksCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_SendToNavisworksCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_SnapToConnectorOffCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_SnapToConnectorOffCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_SnapToConnectorOffCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_SnapToConnectorOffCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_SnapToConnectorOffCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_SnapToConnectorOffCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_SnapToConnectorOffCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_SnapToConnectorOffCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_SnapToConnectorOffCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_SnapToConnectorOffCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_SnapToConnectorOffCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_SnapToConnectorOffCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_SnapToConnectorOffCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_SnapToConnectorOffCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_SnapToConnectorOnCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_SnapToConnectorOnCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_SnapToConnectorOnCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_SnapToConnectorOnCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_SnapToConnectorOnCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_SnapToConnectorOnCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_SnapToConnectorOnCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_SnapToConnectorOnCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_SnapToConnectorOnCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_SnapToConnectorOnCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_SnapToConnectorOnCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_SnapToConnectorOnCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_SnapToConnectorOnCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_SnapToConnectorOnCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_TransportationAnalyzeCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_TransportationAnalyzeCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_TransportationAnalyzeCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_TransportationAnalyzeCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_TransportationAnalyzeCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_TransportationAnalyzeCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_TransportationAnalyzeCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_TransportationAnalyzeCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_TransportationAnalyzeCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_TransportationAnalyzeCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_TransportationAnalyzeCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_TransportationAnalyzeCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_TransportationAnalyzeCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_TransportationAnalyzeCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_TwitterUriCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_TwitterUriCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_TwitterUriCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_TwitterUriCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_TwitterUriCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_TwitterUriCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_TwitterUriCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_TwitterUriCommand_Name", resourceCulture);
            }
        }
    }
}
