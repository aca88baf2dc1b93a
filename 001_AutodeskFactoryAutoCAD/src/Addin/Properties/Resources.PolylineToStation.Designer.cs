// The members the code reads that the other pieces of Resources do not hold.
namespace Autodesk.Factory.AutoCAD.Addin.Properties {
    public partial class Resources {
        
        public static string PolylineConvertToAssetChainStutus_OtherErrors {
            get {
                return ResourceManager.GetString("PolylineConvertToAssetChainStutus_OtherErrors", resourceCulture);
            }
        }
        
        public static string ProcessBrowserTab {
            get {
                return ResourceManager.GetString("ProcessBrowserTab", resourceCulture);
            }
        }
        
        public static string ProcessCostRateTooltip {
            get {
                return ResourceManager.GetString("ProcessCostRateTooltip", resourceCulture);
            }
        }
        
        public static string ProcessingCostRate {
            get {
                return ResourceManager.GetString("ProcessingCostRate", resourceCulture);
            }
        }
        
        public static string ProcessingTime {
            get {
                return ResourceManager.GetString("ProcessingTime", resourceCulture);
            }
        }
        
        public static string ProcessingTimeTooltip {
            get {
                return ResourceManager.GetString("ProcessingTimeTooltip", resourceCulture);
            }
        }
        
        public static string ProductBrowserTab {
            get {
                return ResourceManager.GetString("ProductBrowserTab", resourceCulture);
            }
        }
        
        public static string ProductDeleteFailedDetail {
            get {
                return ResourceManager.GetString("ProductDeleteFailedDetail", resourceCulture);
            }
        }
        
        public static string ProductDeleteFailedTitle {
            get {
                return ResourceManager.GetString("ProductDeleteFailedTitle", resourceCulture);
            }
        }
        
        public static string ProductIdTooltip {
            get {
                return ResourceManager.GetString("ProductIdTooltip", resourceCulture);
            }
        }
        
        public static string ProductNameCaption {
            get {
                return ResourceManager.GetString("ProductNameCaption", resourceCulture);
            }
        }
        
        public static string PromptMessageForSelectLandingSurface {
            get {
                return ResourceManager.GetString("PromptMessageForSelectLandingSurface", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon properties {
            get {
                object obj = ResourceManager.GetObject("properties", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string PropertyNameFormat {
            get {
                return ResourceManager.GetString("PropertyNameFormat", resourceCulture);
            }
        }
        
        public static string PublishAsset_3dPublishWarning1 {
            get {
                return ResourceManager.GetString("PublishAsset_3dPublishWarning1", resourceCulture);
            }
        }
        
        public static string PublishAsset_3dPublishWarning2 {
            get {
                return ResourceManager.GetString("PublishAsset_3dPublishWarning2", resourceCulture);
            }
        }
        
        public static string PublishAsset_AssetNameCollision_Warning1 {
            get {
                return ResourceManager.GetString("PublishAsset_AssetNameCollision_Warning1", resourceCulture);
            }
        }
        
        public static string PublishAsset_AssetNameCollision_Warning2 {
            get {
                return ResourceManager.GetString("PublishAsset_AssetNameCollision_Warning2", resourceCulture);
            }
        }
        
        public static string PublishAsset_Duplicate_Warning1 {
            get {
                return ResourceManager.GetString("PublishAsset_Duplicate_Warning1", resourceCulture);
            }
        }
        
        public static string PublishAsset_Duplicate_Warning2 {
            get {
                return ResourceManager.GetString("PublishAsset_Duplicate_Warning2", resourceCulture);
            }
        }
        
        public static string PublishAsset_FailedToPublish1 {
            get {
                return ResourceManager.GetString("PublishAsset_FailedToPublish1", resourceCulture);
            }
        }
        
        public static string PublishAsset_FailedToPublish2 {
            get {
                return ResourceManager.GetString("PublishAsset_FailedToPublish2", resourceCulture);
            }
        }
        
        public static string PublishAsset_NWCFileIsNotGeneratedWarning {
            get {
                return ResourceManager.GetString("PublishAsset_NWCFileIsNotGeneratedWarning", resourceCulture);
            }
        }
        
        public static string PublishAsset_OverwriteFolderMessage1 {
            get {
                return ResourceManager.GetString("PublishAsset_OverwriteFolderMessage1", resourceCulture);
            }
        }
        
        public static string PublishAsset_OverwriteFolderMessage2 {
            get {
                return ResourceManager.GetString("PublishAsset_OverwriteFolderMessage2", resourceCulture);
            }
        }
        
        public static string PublishAsset_Republish_Warning1 {
            get {
                return ResourceManager.GetString("PublishAsset_Republish_Warning1", resourceCulture);
            }
        }
        
        public static string PublishAsset_Republish_Warning2 {
            get {
                return ResourceManager.GetString("PublishAsset_Republish_Warning2", resourceCulture);
            }
        }
        
        public static string PublishAsset_Republish_Warning3 {
            get {
                return ResourceManager.GetString("PublishAsset_Republish_Warning3", resourceCulture);
            }
        }
        
        public static string PublishAsset_Republish_Warning4 {
            get {
                return ResourceManager.GetString("PublishAsset_Republish_Warning4", resourceCulture);
            }
        }
        
        public static string PublishAsset_RepublishToDMSystem_Warning1 {
            get {
                return ResourceManager.GetString("PublishAsset_RepublishToDMSystem_Warning1", resourceCulture);
            }
        }
        
        public static string PublishAsset_RepublishToDMSystem_Warning2 {
            get {
                return ResourceManager.GetString("PublishAsset_RepublishToDMSystem_Warning2", resourceCulture);
            }
        }
        
        public static string PublishAsset_Title {
            get {
                return ResourceManager.GetString("PublishAsset_Title", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon PublishAssetCommand_Icon {
            get {
                object obj = ResourceManager.GetObject("PublishAssetCommand_Icon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon PublishAssetCommand_Icon_Dark {
            get {
                object obj = ResourceManager.GetObject("PublishAssetCommand_Icon_Dark", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon RealViewIndicatorGroupCommand_Icon {
            get {
                object obj = ResourceManager.GetObject("RealViewIndicatorGroupCommand_Icon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon RealViewIndicatorGroupCommand_Icon_Dark {
            get {
                object obj = ResourceManager.GetObject("RealViewIndicatorGroupCommand_Icon_Dark", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string RedefinePath {
            get {
                return ResourceManager.GetString("RedefinePath", resourceCulture);
            }
        }
        
        public static string RedefinePath_End_Operation_Err {
            get {
                return ResourceManager.GetString("RedefinePath_End_Operation_Err", resourceCulture);
            }
        }
        
        public static string RedefinePath_Keyword_Direct {
            get {
                return ResourceManager.GetString("RedefinePath_Keyword_Direct", resourceCulture);
            }
        }
        
        public static string RedefinePath_Keyword_Path {
            get {
                return ResourceManager.GetString("RedefinePath_Keyword_Path", resourceCulture);
            }
        }
        
        public static string RedefinePath_No_Operation_Err {
            get {
                return ResourceManager.GetString("RedefinePath_No_Operation_Err", resourceCulture);
            }
        }
        
        public static string RedefinePath_SelectConnectionMode {
            get {
                return ResourceManager.GetString("RedefinePath_SelectConnectionMode", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon RefreshAssetsCommand_Icon {
            get {
                object obj = ResourceManager.GetObject("RefreshAssetsCommand_Icon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon RefreshAssetsCommand_Icon_Dark {
            get {
                object obj = ResourceManager.GetObject("RefreshAssetsCommand_Icon_Dark", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string RejectMessageForSelectLandingSurface {
            get {
                return ResourceManager.GetString("RejectMessageForSelectLandingSurface", resourceCulture);
            }
        }
        
        public static string ReplaceWithAsset_Title {
            get {
                return ResourceManager.GetString("ReplaceWithAsset_Title", resourceCulture);
            }
        }
        
        public static string Report_Error_Caption {
            get {
                return ResourceManager.GetString("Report_Error_Caption", resourceCulture);
            }
        }
        
        public static string Report_ExcelMissing_Error {
            get {
                return ResourceManager.GetString("Report_ExcelMissing_Error", resourceCulture);
            }
        }
        
        public static string Report_FileDialog_Caption {
            get {
                return ResourceManager.GetString("Report_FileDialog_Caption", resourceCulture);
            }
        }
        
        public static string Report_FileName_Prompt {
            get {
                return ResourceManager.GetString("Report_FileName_Prompt", resourceCulture);
            }
        }
        
        public static string Report_FileNamePostfix {
            get {
                return ResourceManager.GetString("Report_FileNamePostfix", resourceCulture);
            }
        }
        
        public static string Report_Save_Error {
            get {
                return ResourceManager.GetString("Report_Save_Error", resourceCulture);
            }
        }
        
        public static string Report_TemplateMissing_Error {
            get {
                return ResourceManager.GetString("Report_TemplateMissing_Error", resourceCulture);
            }
        }
        
        public static string Resource_Property_Varies {
            get {
                return ResourceManager.GetString("Resource_Property_Varies", resourceCulture);
            }
        }
        
        public static string ResourceBrowserTab {
            get {
                return ResourceManager.GetString("ResourceBrowserTab", resourceCulture);
            }
        }
        
        public static string ResourceIdTooltip {
            get {
                return ResourceManager.GetString("ResourceIdTooltip", resourceCulture);
            }
        }
        
        public static string ResourceName {
            get {
                return ResourceManager.GetString("ResourceName", resourceCulture);
            }
        }
        
        public static string ResourceNameTooltip {
            get {
                return ResourceManager.GetString("ResourceNameTooltip", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon ResourcePropertyPaletteCommand_Icon {
            get {
                object obj = ResourceManager.GetObject("ResourcePropertyPaletteCommand_Icon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon ResourcePropertyPaletteCommand_Icon_Dark {
            get {
                object obj = ResourceManager.GetObject("ResourcePropertyPaletteCommand_Icon_Dark", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string ResourceSchemaMissingMsg {
            get {
                return ResourceManager.GetString("ResourceSchemaMissingMsg", resourceCulture);
            }
        }
        
        public static string Ribbon_AssetBuilder_PublishPanel {
            get {
                return ResourceManager.GetString("Ribbon_AssetBuilder_PublishPanel", resourceCulture);
            }
        }
        
        public static string Ribbon_AssetEditor_FinishAssetEditor_Content {
            get {
                return ResourceManager.GetString("Ribbon_AssetEditor_FinishAssetEditor_Content", resourceCulture);
            }
        }
        
        public static string Ribbon_AssetEditor_FinishAssetEditor_Title {
            get {
                return ResourceManager.GetString("Ribbon_AssetEditor_FinishAssetEditor_Title", resourceCulture);
            }
        }
        
        public static string Ribbon_AssetEditor_SaveAsset {
            get {
                return ResourceManager.GetString("Ribbon_AssetEditor_SaveAsset", resourceCulture);
            }
        }
        
        public static string Ribbon_AssetEditor_SaveAsset_Content {
            get {
                return ResourceManager.GetString("Ribbon_AssetEditor_SaveAsset_Content", resourceCulture);
            }
        }
        
        public static string Ribbon_AssetEditor_SaveAsset_ExpandedContent {
            get {
                return ResourceManager.GetString("Ribbon_AssetEditor_SaveAsset_ExpandedContent", resourceCulture);
            }
        }
        
        public static string Ribbon_AssetEditor_SaveAsset_Title {
            get {
                return ResourceManager.GetString("Ribbon_AssetEditor_SaveAsset_Title", resourceCulture);
            }
        }
        
        public static string Ribbon_AssetEditor_SavePanel {
            get {
                return ResourceManager.GetString("Ribbon_AssetEditor_SavePanel", resourceCulture);
            }
        }
        
        public static string Ribbon_FinishAssetEditor {
            get {
                return ResourceManager.GetString("Ribbon_FinishAssetEditor", resourceCulture);
            }
        }
        
        public static string Ribbon_PublishAsset {
            get {
                return ResourceManager.GetString("Ribbon_PublishAsset", resourceCulture);
            }
        }
        
        public static string RibbonTab_AssetBuilder_Title {
            get {
                return ResourceManager.GetString("RibbonTab_AssetBuilder_Title", resourceCulture);
            }
        }
        
        public static string RibbonTab_AssetEditor_Title {
            get {
                return ResourceManager.GetString("RibbonTab_AssetEditor_Title", resourceCulture);
            }
        }
        
        public static string RoutingCreateFailed {
            get {
                return ResourceManager.GetString("RoutingCreateFailed", resourceCulture);
            }
        }
        
        public static string SaveAsset_Error_AssetNotExist {
            get {
                return ResourceManager.GetString("SaveAsset_Error_AssetNotExist", resourceCulture);
            }
        }
        
        public static string SaveAsset_ProgressDialog_Title {
            get {
                return ResourceManager.GetString("SaveAsset_ProgressDialog_Title", resourceCulture);
            }
        }
        
        public static string SaveAsset_Title {
            get {
                return ResourceManager.GetString("SaveAsset_Title", resourceCulture);
            }
        }
        
        public static string SaveDocument {
            get {
                return ResourceManager.GetString("SaveDocument", resourceCulture);
            }
        }
        
        public static string SaveFileDialog_Default_Name {
            get {
                return ResourceManager.GetString("SaveFileDialog_Default_Name", resourceCulture);
            }
        }
        
        public static string SaveFileDialog_Dialog_Name {
            get {
                return ResourceManager.GetString("SaveFileDialog_Dialog_Name", resourceCulture);
            }
        }
        
        public static string SaveFileDialog_Title {
            get {
                return ResourceManager.GetString("SaveFileDialog_Title", resourceCulture);
            }
        }
        
        public static string SelectConnector_Prompt {
            get {
                return ResourceManager.GetString("SelectConnector_Prompt", resourceCulture);
            }
        }
        
        public static string SelectConnectorPoint_Prompt {
            get {
                return ResourceManager.GetString("SelectConnectorPoint_Prompt", resourceCulture);
            }
        }
        
        public static string SelectDwgFileFilter {
            get {
                return ResourceManager.GetString("SelectDwgFileFilter", resourceCulture);
            }
        }
        
        public static string SelectExcelFileFilter {
            get {
                return ResourceManager.GetString("SelectExcelFileFilter", resourceCulture);
            }
        }
        
        public static string SelectNextStation {
            get {
                return ResourceManager.GetString("SelectNextStation", resourceCulture);
            }
        }
        
        public static string SelectProductFromBrowser {
            get {
                return ResourceManager.GetString("SelectProductFromBrowser", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon SelectSameAsset {
            get {
                object obj = ResourceManager.GetObject("SelectSameAsset", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon SelectSameConfiguration {
            get {
                object obj = ResourceManager.GetObject("SelectSameConfiguration", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string SelectStation {
            get {
                return ResourceManager.GetString("SelectStation", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon SendToInventorCommand_Icon {
            get {
                object obj = ResourceManager.GetObject("SendToInventorCommand_Icon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon SendToInventorCommand_Icon_Dark {
            get {
                object obj = ResourceManager.GetObject("SendToInventorCommand_Icon_Dark", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string SendToInventorFailed {
            get {
                return ResourceManager.GetString("SendToInventorFailed", resourceCulture);
            }
        }
        
        public static string SetupCostRate {
            get {
                return ResourceManager.GetString("SetupCostRate", resourceCulture);
            }
        }
        
        public static string SetupCostRateTooltip {
            get {
                return ResourceManager.GetString("SetupCostRateTooltip", resourceCulture);
            }
        }
        
        public static string SetupTime {
            get {
                return ResourceManager.GetString("SetupTime", resourceCulture);
            }
        }
        
        public static string SetupTimeTooltip {
            get {
                return ResourceManager.GetString("SetupTimeTooltip", resourceCulture);
            }
        }
        
        public static string Station {
            get {
                return ResourceManager.GetString("Station", resourceCulture);
            }
        }
        
        public static string StationCannotDeleteToolTip {
            get {
                return ResourceManager.GetString("StationCannotDeleteToolTip", resourceCulture);
            }
        }
        
        public static string StationCopyFailed {
            get {
                return ResourceManager.GetString("StationCopyFailed", resourceCulture);
            }
        }
        
        public static string StationCopyFailedDetailLockedLayer {
            get {
                return ResourceManager.GetString("StationCopyFailedDetailLockedLayer", resourceCulture);
            }
        }
        
        public static string StationCreateFailed {
            get {
                return ResourceManager.GetString("StationCreateFailed", resourceCulture);
            }
        }
        
        public static string StationCreateFailedDetailLockedLayer {
            get {
                return ResourceManager.GetString("StationCreateFailedDetailLockedLayer", resourceCulture);
            }
        }
        
        public static string StationDeleteFailedDetail {
            get {
                return ResourceManager.GetString("StationDeleteFailedDetail", resourceCulture);
            }
        }
        
        public static string StationDeleteFailedDetailLockedLayer {
            get {
                return ResourceManager.GetString("StationDeleteFailedDetailLockedLayer", resourceCulture);
            }
        }
    }
}
