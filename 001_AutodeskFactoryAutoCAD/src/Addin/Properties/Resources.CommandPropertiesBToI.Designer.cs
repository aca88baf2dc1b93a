namespace Autodesk.Factory.AutoCAD.Addin.Properties {
    public partial class Resources {
        
        public static string CommandProperty_BatchExplodeCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_BatchExplodeCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_BatchPublishCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_BatchPublishCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_BatchPublishCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_BatchPublishCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_BatchPublishCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_BatchPublishCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_BatchPublishCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_BatchPublishCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_BatchPublishCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_BatchPublishCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_BatchPublishCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_BatchPublishCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_BatchPublishCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_BatchPublishCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_BlockBrowserCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_BlockBrowserCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_BlockBrowserCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_BlockBrowserCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_BlockBrowserCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_BlockBrowserCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_BlockBrowserCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_BlockBrowserCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_BlockBrowserCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_BlockBrowserCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_BlockBrowserCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_BlockBrowserCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_BlockBrowserCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_BlockBrowserCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_CloseAssetBuilderCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_CloseAssetBuilderCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_CloseAssetBuilderCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_CloseAssetBuilderCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_CloseAssetBuilderCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_CloseAssetBuilderCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_CloseAssetBuilderCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_CloseAssetBuilderCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_CloseAssetBuilderCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_CloseAssetBuilderCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_CloseAssetBuilderCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_CloseAssetBuilderCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_CloseAssetBuilderCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_CloseAssetBuilderCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_ConnectorConnectCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_ConnectorConnectCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_ConnectorConnectCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_ConnectorConnectCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_ConnectorConnectCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_ConnectorConnectCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_ConnectorConnectCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_ConnectorConnectCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_ConnectorConnectCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ConnectorConnectCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ConnectorConnectCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ConnectorConnectCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ConnectorConnectCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_ConnectorConnectCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_ConvertAssetChainCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_ConvertAssetChainCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_ConvertAssetChainCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_ConvertAssetChainCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_ConvertAssetChainCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_ConvertAssetChainCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_ConvertAssetChainCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_ConvertAssetChainCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_ConvertAssetChainCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ConvertAssetChainCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ConvertAssetChainCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ConvertAssetChainCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ConvertAssetChainCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_ConvertAssetChainCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreatePartPathCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_CreatePartPathCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreatePartPathCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_CreatePartPathCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreatePartPathCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_CreatePartPathCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreatePartPathCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_CreatePartPathCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreatePartPathCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_CreatePartPathCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreatePartPathCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_CreatePartPathCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreatePartPathCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_CreatePartPathCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreateProcessAnalysisModelCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_CreateProcessAnalysisModelCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreateProcessAnalysisModelCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_CreateProcessAnalysisModelCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreateProcessAnalysisModelCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_CreateProcessAnalysisModelCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreateProcessAnalysisModelCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_CreateProcessAnalysisModelCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreateProcessAnalysisModelCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_CreateProcessAnalysisModelCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreateProcessAnalysisModelCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_CreateProcessAnalysisModelCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreateProcessAnalysisModelCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_CreateProcessAnalysisModelCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreateResourceCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_CreateResourceCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreateResourceCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_CreateResourceCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreateResourceCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_CreateResourceCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreateResourceCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_CreateResourceCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreateResourceCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_CreateResourceCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreateResourceCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_CreateResourceCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_CreateResourceCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_CreateResourceCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_DefineLandingPlaneCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_DefineLandingPlaneCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_DefineLandingPlaneCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_DefineLandingPlaneCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_DefineLandingPlaneCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_DefineLandingPlaneCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_DefineLandingPlaneCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_DefineLandingPlaneCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_DefineLandingPlaneCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_DefineLandingPlaneCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_DefineLandingPlaneCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_DefineLandingPlaneCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_DefineLandingPlaneCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_DefineLandingPlaneCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_DefineProductPartCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_DefineProductPartCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_DefineProductPartCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_DefineProductPartCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_DefineProductPartCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_DefineProductPartCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_DefineProductPartCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_DefineProductPartCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_DefineProductPartCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_DefineProductPartCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_DefineProductPartCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_DefineProductPartCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_DefineProductPartCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_DefineProductPartCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_EditBlockCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_EditBlockCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_EditBlockCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_EditBlockCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_EditBlockCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_EditBlockCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_EditBlockCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_EditBlockCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_EditBlockCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_EditBlockCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_EditBlockCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_EditBlockCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_EditBlockCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_EditBlockCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_EnterAssetBuilderCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_EnterAssetBuilderCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_EnterAssetBuilderCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_EnterAssetBuilderCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_EnterAssetBuilderCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_EnterAssetBuilderCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_EnterAssetBuilderCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_EnterAssetBuilderCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_EnterAssetBuilderCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_EnterAssetBuilderCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_EnterAssetBuilderCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_EnterAssetBuilderCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_EnterAssetBuilderCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_EnterAssetBuilderCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportDataCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_ExportDataCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportDataCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_ExportDataCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportDataCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_ExportDataCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportDataCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_ExportDataCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportDataCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ExportDataCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportDataCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ExportDataCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportDataCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_ExportDataCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportFactoryDataCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_ExportFactoryDataCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportFactoryDataCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_ExportFactoryDataCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportFactoryDataCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_ExportFactoryDataCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportFactoryDataCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_ExportFactoryDataCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportFactoryDataCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ExportFactoryDataCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportFactoryDataCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ExportFactoryDataCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportFactoryDataCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_ExportFactoryDataCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportPropertiesCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_ExportPropertiesCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportPropertiesCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_ExportPropertiesCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportPropertiesCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_ExportPropertiesCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportPropertiesCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_ExportPropertiesCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportPropertiesCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ExportPropertiesCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportPropertiesCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_ExportPropertiesCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_ExportPropertiesCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_ExportPropertiesCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_FacebookUriCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_FacebookUriCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_FacebookUriCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_FacebookUriCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_FacebookUriCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_FacebookUriCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_FacebookUriCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_FacebookUriCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_FacebookUriCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_FacebookUriCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_FacebookUriCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_FacebookUriCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_FacebookUriCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_FacebookUriCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_FactoryHelpCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_FactoryHelpCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_FactoryHelpCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_FactoryHelpCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_FactoryHelpCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_FactoryHelpCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_FactoryHelpCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_FactoryHelpCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_FactoryHelpCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_FactoryHelpCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_FactoryHelpCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_FactoryHelpCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_FactoryHelpCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_FactoryHelpCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_FactoryWhatsnewCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_FactoryWhatsnewCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_FactoryWhatsnewCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_FactoryWhatsnewCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_FactoryWhatsnewCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_FactoryWhatsnewCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_FactoryWhatsnewCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_FactoryWhatsnewCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_FactoryWhatsnewCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_FactoryWhatsnewCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_FactoryWhatsnewCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_FactoryWhatsnewCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_FactoryWhatsnewCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_FactoryWhatsnewCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_Gizmo_MoveCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_Gizmo_MoveCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_Gizmo_MoveCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_Gizmo_MoveCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_Gizmo_MoveCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_Gizmo_MoveCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_Gizmo_MoveCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_Gizmo_MoveCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_Gizmo_MoveCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_Gizmo_MoveCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_Gizmo_MoveCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_Gizmo_MoveCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_Gizmo_MoveCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_Gizmo_MoveCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_Gizmo_RotateCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_Gizmo_RotateCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_Gizmo_RotateCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_Gizmo_RotateCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_Gizmo_RotateCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_Gizmo_RotateCommand_KeyTip", resourceCulture);
            }
        }
        
        public static string CommandProperty_Gizmo_RotateCommand_Name {
            get {
                return ResourceManager.GetString("CommandProperty_Gizmo_RotateCommand_Name", resourceCulture);
            }
        }
        
        public static string CommandProperty_Gizmo_RotateCommand_Orientation_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_Gizmo_RotateCommand_Orientation_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_Gizmo_RotateCommand_Size_DO_NOT_LOCALIZE {
            get {
                return ResourceManager.GetString("CommandProperty_Gizmo_RotateCommand_Size_DO_NOT_LOCALIZE", resourceCulture);
            }
        }
        
        public static string CommandProperty_Gizmo_RotateCommand_Title {
            get {
                return ResourceManager.GetString("CommandProperty_Gizmo_RotateCommand_Title", resourceCulture);
            }
        }
        
        public static string CommandProperty_IdeaStationUriCommand_Content {
            get {
                return ResourceManager.GetString("CommandProperty_IdeaStationUriCommand_Content", resourceCulture);
            }
        }
        
        public static string CommandProperty_IdeaStationUriCommand_ExpandedContent {
            get {
                return ResourceManager.GetString("CommandProperty_IdeaStationUriCommand_ExpandedContent", resourceCulture);
            }
        }
        
        public static string CommandProperty_IdeaStationUriCommand_KeyTip {
            get {
                return ResourceManager.GetString("CommandProperty_IdeaStationUriCommand_KeyTip", resourceCulture);
            }
        }
    }
}
