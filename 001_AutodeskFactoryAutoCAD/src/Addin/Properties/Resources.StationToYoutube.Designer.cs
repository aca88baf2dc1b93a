namespace Autodesk.Factory.AutoCAD.Addin.Properties {
    public partial class Resources {
        
        public static string StationDeleteFailedTitle {
            get {
                return ResourceManager.GetString("StationDeleteFailedTitle", resourceCulture);
            }
        }
        
        public static string StationEditFailed {
            get {
                return ResourceManager.GetString("StationEditFailed", resourceCulture);
            }
        }
        
        public static string StationRedefine {
            get {
                return ResourceManager.GetString("StationRedefine", resourceCulture);
            }
        }
        
        public static string StationTooltipTitle {
            get {
                return ResourceManager.GetString("StationTooltipTitle", resourceCulture);
            }
        }
        
        public static string StationUtilizationTooltip {
            get {
                return ResourceManager.GetString("StationUtilizationTooltip", resourceCulture);
            }
        }
        
        public static string SynchronizingFactoryData {
            get {
                return ResourceManager.GetString("SynchronizingFactoryData", resourceCulture);
            }
        }
        
        public static string SyncInventor {
            get {
                return ResourceManager.GetString("SyncInventor", resourceCulture);
            }
        }
        
        public static string SyncInventor_CloseDocument_Message {
            get {
                return ResourceManager.GetString("SyncInventor_CloseDocument_Message", resourceCulture);
            }
        }
        
        public static string SyncNavisworksFailed {
            get {
                return ResourceManager.GetString("SyncNavisworksFailed", resourceCulture);
            }
        }
        
        public static string ThresholdSettings {
            get {
                return ResourceManager.GetString("ThresholdSettings", resourceCulture);
            }
        }
        
        public static string TimeCostIndicatorLabel {
            get {
                return ResourceManager.GetString("TimeCostIndicatorLabel", resourceCulture);
            }
        }
        
        public static string Tolerance_Error_Tooltip {
            get {
                return ResourceManager.GetString("Tolerance_Error_Tooltip", resourceCulture);
            }
        }
        
        public static string TotalCostIndicatorLabelText {
            get {
                return ResourceManager.GetString("TotalCostIndicatorLabelText", resourceCulture);
            }
        }
        
        public static string TotalCostIndicatorTooltip {
            get {
                return ResourceManager.GetString("TotalCostIndicatorTooltip", resourceCulture);
            }
        }
        
        public static string Trace_NoListener {
            get {
                return ResourceManager.GetString("Trace_NoListener", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon TransportationAnalyzeCommand_Icon {
            get {
                object obj = ResourceManager.GetObject("TransportationAnalyzeCommand_Icon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon TransportationAnalyzeCommand_Icon_Dark {
            get {
                object obj = ResourceManager.GetObject("TransportationAnalyzeCommand_Icon_Dark", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string TransportationCostIndicatorLabel {
            get {
                return ResourceManager.GetString("TransportationCostIndicatorLabel", resourceCulture);
            }
        }
        
        public static string TransportationCostIndicatorTooltip {
            get {
                return ResourceManager.GetString("TransportationCostIndicatorTooltip", resourceCulture);
            }
        }
        
        public static string TransportationType {
            get {
                return ResourceManager.GetString("TransportationType", resourceCulture);
            }
        }
        
        public static string TransportationType_AGVRobot {
            get {
                return ResourceManager.GetString("TransportationType_AGVRobot", resourceCulture);
            }
        }
        
        public static string TransportationType_Conveyor {
            get {
                return ResourceManager.GetString("TransportationType_Conveyor", resourceCulture);
            }
        }
        
        public static string TransportationType_ForkTrunk {
            get {
                return ResourceManager.GetString("TransportationType_ForkTrunk", resourceCulture);
            }
        }
        
        public static string TransportationType_Human {
            get {
                return ResourceManager.GetString("TransportationType_Human", resourceCulture);
            }
        }
        
        public static string TransportationTypeTooltip {
            get {
                return ResourceManager.GetString("TransportationTypeTooltip", resourceCulture);
            }
        }
        
        public static string TravelDistanceCostIndicatorLabel {
            get {
                return ResourceManager.GetString("TravelDistanceCostIndicatorLabel", resourceCulture);
            }
        }
        
        public static string TravelDistanceCostIndicatorMenuItem {
            get {
                return ResourceManager.GetString("TravelDistanceCostIndicatorMenuItem", resourceCulture);
            }
        }
        
        public static string TravelSpeed {
            get {
                return ResourceManager.GetString("TravelSpeed", resourceCulture);
            }
        }
        
        public static string TravelSpeedTooltip {
            get {
                return ResourceManager.GetString("TravelSpeedTooltip", resourceCulture);
            }
        }
        
        public static string True {
            get {
                return ResourceManager.GetString("True", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon TwitterUriCommand_Icon {
            get {
                object obj = ResourceManager.GetObject("TwitterUriCommand_Icon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon TwitterUriCommand_Icon_Dark {
            get {
                object obj = ResourceManager.GetObject("TwitterUriCommand_Icon_Dark", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string UnloadTime {
            get {
                return ResourceManager.GetString("UnloadTime", resourceCulture);
            }
        }
        
        public static string UnloadTimeTooltip {
            get {
                return ResourceManager.GetString("UnloadTimeTooltip", resourceCulture);
            }
        }
        
        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        public static string UpdateAssets {
            get {
                return ResourceManager.GetString("UpdateAssets", resourceCulture);
            }
        }
        
        public static string UpdateAssets_Title {
            get {
                return ResourceManager.GetString("UpdateAssets_Title", resourceCulture);
            }
        }
        
        public static string UpdateAssets_XrefsNotEditable_Warning {
            get {
                return ResourceManager.GetString("UpdateAssets_XrefsNotEditable_Warning", resourceCulture);
            }
        }
        
        public static string UpdateDialog_Note {
            get {
                return ResourceManager.GetString("UpdateDialog_Note", resourceCulture);
            }
        }
        
        public static string UpdateDialog_Prompt {
            get {
                return ResourceManager.GetString("UpdateDialog_Prompt", resourceCulture);
            }
        }
        
        public static string UtilizationLabel {
            get {
                return ResourceManager.GetString("UtilizationLabel", resourceCulture);
            }
        }
        
        public static string UtilizationSettingsLabel {
            get {
                return ResourceManager.GetString("UtilizationSettingsLabel", resourceCulture);
            }
        }
        
        public static string UtilizationSettingsTooltip {
            get {
                return ResourceManager.GetString("UtilizationSettingsTooltip", resourceCulture);
            }
        }
        
        public static string VALIDATE_3D_FAILED_ERROR_CAPTION {
            get {
                return ResourceManager.GetString("VALIDATE_3D_FAILED_ERROR_CAPTION", resourceCulture);
            }
        }
        
        public static string VALIDATE_3D_FAILED_ERROR_TITLE {
            get {
                return ResourceManager.GetString("VALIDATE_3D_FAILED_ERROR_TITLE", resourceCulture);
            }
        }
        
        public static string VALIDATE_3D_UNKNOWN_EXCEPTION_CAPTION {
            get {
                return ResourceManager.GetString("VALIDATE_3D_UNKNOWN_EXCEPTION_CAPTION", resourceCulture);
            }
        }
        
        public static string Validate3dCommand_AlreadyImportModelWarningDescription {
            get {
                return ResourceManager.GetString("Validate3dCommand_AlreadyImportModelWarningDescription", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon Validate3dCommand_Icon {
            get {
                object obj = ResourceManager.GetObject("Validate3dCommand_Icon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon Validate3dCommand_Icon_Dark {
            get {
                object obj = ResourceManager.GetObject("Validate3dCommand_Icon_Dark", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static string Validate3dCommand_ImportModelWarningTitle {
            get {
                return ResourceManager.GetString("Validate3dCommand_ImportModelWarningTitle", resourceCulture);
            }
        }
        
        public static string Validate3dDlg_Cancel {
            get {
                return ResourceManager.GetString("Validate3dDlg_Cancel", resourceCulture);
            }
        }
        
        public static string Validate3dDlg_Description {
            get {
                return ResourceManager.GetString("Validate3dDlg_Description", resourceCulture);
            }
        }
        
        public static string Validate3dDlg_Title {
            get {
                return ResourceManager.GetString("Validate3dDlg_Title", resourceCulture);
            }
        }
        
        public static string Validate3dView_Importing {
            get {
                return ResourceManager.GetString("Validate3dView_Importing", resourceCulture);
            }
        }
        
        public static string WarningMsg_WhenExecuteABCommandOutOfAB {
            get {
                return ResourceManager.GetString("WarningMsg_WhenExecuteABCommandOutOfAB", resourceCulture);
            }
        }
        
        public static string Xref_Block_Exist_Err {
            get {
                return ResourceManager.GetString("Xref_Block_Exist_Err", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon YoutubeUriCommand_Icon {
            get {
                object obj = ResourceManager.GetObject("YoutubeUriCommand_Icon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Icon YoutubeUriCommand_Icon_Dark {
            get {
                object obj = ResourceManager.GetObject("YoutubeUriCommand_Icon_Dark", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
