namespace Autodesk.Factory.AutoCAD.Addin.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resources {

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon FactoryFindInLibrary {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("FactoryFindInLibrary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Factory.
        /// </summary>
        public static string FactoryGroup_Context_Menu_Title {
            get {
                return ResourceManager.GetString("FactoryGroup_Context_Menu_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon FactoryHelpCommand_Icon {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("FactoryHelpCommand_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon FactoryHelpCommand_Icon_Dark {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("FactoryHelpCommand_Icon_Dark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Factory Design Utility.
        /// </summary>
        public static string FactoryOptionsTabName {
            get {
                return ResourceManager.GetString("FactoryOptionsTabName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Asset.
        /// </summary>
        public static string FactoryPropertyPalette_FactoryAssetPropertyTab {
            get {
                return ResourceManager.GetString("FactoryPropertyPalette_FactoryAssetPropertyTab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line.
        /// </summary>
        public static string FactoryPropertyPalette_MaterialFlowObjectTab {
            get {
                return ResourceManager.GetString("FactoryPropertyPalette_MaterialFlowObjectTab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation.
        /// </summary>
        public static string FactoryPropertyPalette_ProcessTab {
            get {
                return ResourceManager.GetString("FactoryPropertyPalette_ProcessTab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Include In Analysis.
        /// </summary>
        public static string FactoryPropertyPalette_ProcessTab_Include {
            get {
                return ResourceManager.GetString("FactoryPropertyPalette_ProcessTab_Include", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multiple Operations Selected.
        /// </summary>
        public static string FactoryPropertyPalette_ProcessTab_MultiSelection {
            get {
                return ResourceManager.GetString("FactoryPropertyPalette_ProcessTab_MultiSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select an asset.
        /// </summary>
        public static string FactoryPropertyPalette_ProcessTab_NoSelection {
            get {
                return ResourceManager.GetString("FactoryPropertyPalette_ProcessTab_NoSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon FactoryReplaceWithAsset {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("FactoryReplaceWithAsset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resource.
        /// </summary>
        public static string FactoryResourcePropertyPaletteName {
            get {
                return ResourceManager.GetString("FactoryResourcePropertyPaletteName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon FactoryWhatsnewCommand_Icon {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("FactoryWhatsnewCommand_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon FactoryWhatsnewCommand_Icon_Dark {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("FactoryWhatsnewCommand_Icon_Dark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to False.
        /// </summary>
        public static string False {
            get {
                return ResourceManager.GetString("False", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value Stream Design Utility Help.
        /// </summary>
        public static string FDU_About_Menu {
            get {
                return ResourceManager.GetString("FDU_About_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Skip data file item because file does not exist: {0}.
        /// </summary>
        public static string FileNotFound_1 {
            get {
                return ResourceManager.GetString("FileNotFound_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file is read-only, and cannot be saved.
        /// </summary>
        public static string FileReadOnly_Error {
            get {
                return ResourceManager.GetString("FileReadOnly_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flow Type.
        /// </summary>
        public static string Flow_Type {
            get {
                return ResourceManager.GetString("Flow_Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Continuous.
        /// </summary>
        public static string FlowType_Continuous {
            get {
                return ResourceManager.GetString("FlowType_Continuous", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Discrete.
        /// </summary>
        public static string FlowType_Discrete {
            get {
                return ResourceManager.GetString("FlowType_Discrete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sets line type: Continuous or Discrete.
        ///Continuous lines flow continuously while this thread is running.
        ///Discrete lines encompass a Part Quantity exluding what the Operation may discard..
        /// </summary>
        public static string FlowTypeTooltip {
            get {
                return ResourceManager.GetString("FlowTypeTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to General.
        /// </summary>
        public static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Gizmo_MoveCommand_Icon {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("Gizmo_MoveCommand_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Gizmo_MoveCommand_Icon_Dark {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("Gizmo_MoveCommand_Icon_Dark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Gizmo_RotateCommand_Icon {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("Gizmo_RotateCommand_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Gizmo_RotateCommand_Icon_Dark {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("Gizmo_RotateCommand_Icon_Dark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Help.
        /// </summary>
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hours required per shift for operator to be actively engaged with Production equipment..
        /// </summary>
        public static string HoursPerShiftTooltip {
            get {
                return ResourceManager.GetString("HoursPerShiftTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon IdeaStationUriCommand_Icon {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("IdeaStationUriCommand_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon IdeaStationUriCommand_Icon_Dark {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("IdeaStationUriCommand_Icon_Dark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Identifier.
        /// </summary>
        public static string Identifier {
            get {
                return ResourceManager.GetString("Identifier", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        public static string IDS_ANNOTATIONSETTING_RESTORYDEFAULTS {
            get {
                return ResourceManager.GetString("IDS_ANNOTATIONSETTING_RESTORYDEFAULTS", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Editing an ILogic Rule is not allowed..
        /// </summary>
        public static string ILogicEditingMessage {
            get {
                return ResourceManager.GetString("ILogicEditingMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string Import_Error_Caption {
            get {
                return ResourceManager.GetString("Import_Error_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select file to import.
        /// </summary>
        public static string Import_FileDialog_Caption {
            get {
                return ResourceManager.GetString("Import_FileDialog_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XML Files (*.xml)|*.xml|Excel Files (*.xls)|*.xls|Excel Workbooks (*.xlsx)|*.xlsx|All Files (*.*)|*.*.
        /// </summary>
        public static string Import_FileFilter {
            get {
                return ResourceManager.GetString("Import_FileFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter the path for the file.
        /// </summary>
        public static string Import_FileName_Prompt {
            get {
                return ResourceManager.GetString("Import_FileName_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specified file doesn&apos;t exist. Please specify another file.
        /// </summary>
        public static string Import_FileNameInvalid {
            get {
                return ResourceManager.GetString("Import_FileNameInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import failed with following problems:
        ///{0}Please correct your XML and try again..
        /// </summary>
        public static string Import_InvalidSchema_Error {
            get {
                return ResourceManager.GetString("Import_InvalidSchema_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import failed with following problems:
        ///{0}Please correct your file and try again..
        /// </summary>
        public static string Import_InvalidXml_Error {
            get {
                return ResourceManager.GetString("Import_InvalidXml_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation &apos;{0}&apos; imported but has no matching process. Would you like to add it to the operation type library?.
        /// </summary>
        public static string Import_NewOperationType_Msg {
            get {
                return ResourceManager.GetString("Import_NewOperationType_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Material flow &apos;{0}&apos; imported but has no matching transportation type. Would you like to add it to the transportation type library?.
        /// </summary>
        public static string Import_NewTransportationType_Msg {
            get {
                return ResourceManager.GetString("Import_NewTransportationType_Msg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The import file specified &apos;{0}&apos; requires an empty plant layout. Please clear the layout and try again..
        /// </summary>
        public static string Import_NonEmptyDocument_Error {
            get {
                return ResourceManager.GetString("Import_NonEmptyDocument_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation(s) {0} ignored due to improper formatting of their data. Please correct worksheet and try again..
        /// </summary>
        public static string Import_OperationInvalidData_Error {
            get {
                return ResourceManager.GetString("Import_OperationInvalidData_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation(s) {0} ignored due to improper assignment to production. Please assign operation to a product and try again..
        /// </summary>
        public static string Import_OperationInvalidProduct_Error {
            get {
                return ResourceManager.GetString("Import_OperationInvalidProduct_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation(s) {0} ignored due to missing stations . Please assign these operations to stations and try again..
        /// </summary>
        public static string Import_OperationInvalidStation_Error {
            get {
                return ResourceManager.GetString("Import_OperationInvalidStation_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation(s) {0} ignored due to missing names. Please correct worksheet and try again..
        /// </summary>
        public static string Import_OperationNoName_Error {
            get {
                return ResourceManager.GetString("Import_OperationNoName_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Skip product &apos;{0}&apos; due to missing name.
        /// </summary>
        public static string Import_ProductInvalidName_Error {
            get {
                return ResourceManager.GetString("Import_ProductInvalidName_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Skip product &apos;{0}&apos; due to invalid parent.
        /// </summary>
        public static string Import_ProductInvalidParent_Error {
            get {
                return ResourceManager.GetString("Import_ProductInvalidParent_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Skip product &apos;{0}&apos; due to missing name.
        /// </summary>
        public static string Import_ProductNoName_Error {
            get {
                return ResourceManager.GetString("Import_ProductNoName_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import of spreadsheet failed with following problems:
        ///{0}Please correct your spreadsheet and try again..
        /// </summary>
        public static string Import_Spreadsheet_Error {
            get {
                return ResourceManager.GetString("Import_Spreadsheet_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Station(s) {0} ignored due to improper formatting of their data. Please correct worksheet and try again..
        /// </summary>
        public static string Import_StationInvalidData_Error {
            get {
                return ResourceManager.GetString("Import_StationInvalidData_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Station(s) {0} ignored due to non-unique station ids. Please correct worksheet and try again..
        /// </summary>
        public static string Import_StationInvalidId_Error {
            get {
                return ResourceManager.GetString("Import_StationInvalidId_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Station(s) {0} ignored due to missing station ids. Please correct worksheet and try again..
        /// </summary>
        public static string Import_StationNoId_Error {
            get {
                return ResourceManager.GetString("Import_StationNoId_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Station(s) {0} ignored due to missing names. Please correct worksheet and try again..
        /// </summary>
        public static string Import_StationNoName_Error {
            get {
                return ResourceManager.GetString("Import_StationNoName_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The import file specified &apos;{0}&apos; has an unrecognized file type..
        /// </summary>
        public static string Import_UnsupportedFileType_Error {
            get {
                return ResourceManager.GetString("Import_UnsupportedFileType_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon ImportDataCommand_Icon {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("ImportDataCommand_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon ImportDataCommand_Icon_Dark {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("ImportDataCommand_Icon_Dark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon ImportFactoryDataCommand_Icon {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("ImportFactoryDataCommand_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon ImportFactoryDataCommand_Icon_Dark {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("ImportFactoryDataCommand_Icon_Dark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Importing file ....
        /// </summary>
        public static string ImportFile_Importing {
            get {
                return ResourceManager.GetString("ImportFile_Importing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XML Files (*.xml)|*.xml|All Files (*.*)|*.*.
        /// </summary>
        public static string ImportProcessModelFromFile_Filter {
            get {
                return ResourceManager.GetString("ImportProcessModelFromFile_Filter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Importing processes data....
        /// </summary>
        public static string ImportProcessModelFromFile_ProgressDialog_Description {
            get {
                return ResourceManager.GetString("ImportProcessModelFromFile_ProgressDialog_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon ImportPropertiesCommand_Icon {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("ImportPropertiesCommand_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon ImportPropertiesCommand_Icon_Dark {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("ImportPropertiesCommand_Icon_Dark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Include In Analysis.
        /// </summary>
        public static string IncludeInAnalysis {
            get {
                return ResourceManager.GetString("IncludeInAnalysis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The initialization of the Value Stream Design Utility encountered unexpected errors. Please check the log file. If you still have studio issues, please send your command log to the Factory Support Team.
        ///.
        /// </summary>
        public static string InitializationErrorMsg {
            get {
                return ResourceManager.GetString("InitializationErrorMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select group to insert.
        /// </summary>
        public static string InsertGroup_FileDialog_Caption {
            get {
                return ResourceManager.GetString("InsertGroup_FileDialog_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter the path of the group.
        /// </summary>
        public static string InsertGroup_FileName_Prompt {
            get {
                return ResourceManager.GetString("InsertGroup_FileName_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Rebuild Asset in Inventor.
        /// </summary>
        public static string INSIDE_ASSETBUILDER_SAVE_WARINING_CAPTION {
            get {
                return ResourceManager.GetString("INSIDE_ASSETBUILDER_SAVE_WARINING_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saving this part will disconnect it from its Asset in the plant layout.
        ///Use &quot;Rebuild Asset&quot; to push your changes to the Plant Asset..
        /// </summary>
        public static string INSIDE_ASSETBUILDER_SAVE_WARINING_DETAIL {
            get {
                return ResourceManager.GetString("INSIDE_ASSETBUILDER_SAVE_WARINING_DETAIL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Label.
        /// </summary>
        public static string IntensityColorBarLabelText {
            get {
                return ResourceManager.GetString("IntensityColorBarLabelText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Intensity settings.
        /// </summary>
        public static string IntensitySettings {
            get {
                return ResourceManager.GetString("IntensitySettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Annotation Font Height (0.5 to 10mm):.
        /// </summary>
        public static string InvalidAnnotationFontHeight {
            get {
                return ResourceManager.GetString("InvalidAnnotationFontHeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your inputs are invalid..
        /// </summary>
        public static string InvalidInput {
            get {
                return ResourceManager.GetString("InvalidInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Job detail is invalid..
        /// </summary>
        public static string InvalidJobDetail {
            get {
                return ResourceManager.GetString("InvalidJobDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Job title is invalid..
        /// </summary>
        public static string InvalidJobTitle {
            get {
                return ResourceManager.GetString("InvalidJobTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Energy (kWh).
        /// </summary>
        public static string KilowatPerHour {
            get {
                return ResourceManager.GetString("KilowatPerHour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Production equipment Energy Consumption (kWh)..
        /// </summary>
        public static string KilowattPerHourTooltip {
            get {
                return ResourceManager.GetString("KilowattPerHourTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Asset tag.
        /// </summary>
        public static string LayersComboAssetTag {
            get {
                return ResourceManager.GetString("LayersComboAssetTag", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Descriptor.
        /// </summary>
        public static string LayersComboDescriptor {
            get {
                return ResourceManager.GetString("LayersComboDescriptor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Properties.
        /// </summary>
        public static string LayersComboProperties {
            get {
                return ResourceManager.GetString("LayersComboProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Layout Browser.
        /// </summary>
        public static string LayoutBrowser_Name {
            get {
                return ResourceManager.GetString("LayoutBrowser_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon LayoutBrowserCommand_Icon {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("LayoutBrowserCommand_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon LayoutBrowserCommand_Icon_Dark {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("LayoutBrowserCommand_Icon_Dark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lisp -- Ended.
        /// </summary>
        public static string LispEnded {
            get {
                return ResourceManager.GetString("LispEnded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lisp -- Started.
        /// </summary>
        public static string LispWillStart {
            get {
                return ResourceManager.GetString("LispWillStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hrs.
        /// </summary>
        public static string LoadTime {
            get {
                return ResourceManager.GetString("LoadTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time required to unload completed part from operation and simultaneously load a new part for operation (Hours)..
        /// </summary>
        public static string LoadTimeTooltip {
            get {
                return ResourceManager.GetString("LoadTimeTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon MachineUtilizationAnalyzeCommand_Icon {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("MachineUtilizationAnalyzeCommand_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon MachineUtilizationAnalyzeCommand_Icon_Dark {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("MachineUtilizationAnalyzeCommand_Icon_Dark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} ({1}).
        /// </summary>
        public static string MakeUniqueNameFormat {
            get {
                return ResourceManager.GetString("MakeUniqueNameFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum Load (kWh).
        /// </summary>
        public static string MaximumKWH {
            get {
                return ResourceManager.GetString("MaximumKWH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Travel Distance Unit.
        /// </summary>
        public static string Menu_Travel_Distance_Unit {
            get {
                return ResourceManager.GetString("Menu_Travel_Distance_Unit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to We didn&apos;t find the right direction to put the graphs.
        ///Do you want flip the direction?.
        /// </summary>
        public static string MessageForFlipLandingSurfaceDirection {
            get {
                return ResourceManager.GetString("MessageForFlipLandingSurfaceDirection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Material Handling is ignored if operations are adjacent..
        /// </summary>
        public static string MeterSettingsTooltip {
            get {
                return ResourceManager.GetString("MeterSettingsTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Operation.
        /// </summary>
        public static string NewOperation {
            get {
                return ResourceManager.GetString("NewOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;New Part {0}&gt;.
        /// </summary>
        public static string NewPartWithIndex {
            get {
                return ResourceManager.GetString("NewPartWithIndex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected assets don&apos;t have any Inventor 3D model associated. New part has to be created in Inventor for those assets..
        /// </summary>
        public static string NoAssociated3DWarning {
            get {
                return ResourceManager.GetString("NoAssociated3DWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selection doesn&apos;t have a linked Inventor part because it was imported. Click Yes to select a new part in Inventor to link to..
        /// </summary>
        public static string NoLinkToInventorFile {
            get {
                return ResourceManager.GetString("NoLinkToInventorFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected asset has no parent product..
        /// </summary>
        public static string NoParentProduct {
            get {
                return ResourceManager.GetString("NoParentProduct", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Required number of 8 hours shifts per day..
        /// </summary>
        public static string NumberOfShiftsTooltip {
            get {
                return ResourceManager.GetString("NumberOfShiftsTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon OpenDiscussionForumCommand_Icon {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("OpenDiscussionForumCommand_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon OpenDiscussionForumCommand_Icon_Dark {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("OpenDiscussionForumCommand_Icon_Dark", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fail to save the layout. Please open it in Inventor first..
        /// </summary>
        public static string OpenInInventor_Save_Fail_Message {
            get {
                return ResourceManager.GetString("OpenInInventor_Save_Fail_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Plant Layout.
        /// </summary>
        public static string OpenLayout_DialogTitle {
            get {
                return ResourceManager.GetString("OpenLayout_DialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log into vault server then try load again.
        ///Do you want to login server now?.
        /// </summary>
        public static string OpenLayoutFromVault_NoLoginMessage {
            get {
                return ResourceManager.GetString("OpenLayoutFromVault_NoLoginMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XML Files (*.xml)|*.xml.
        /// </summary>
        public static string OpenLayoutFromVault_SelectFileFilter {
            get {
                return ResourceManager.GetString("OpenLayoutFromVault_SelectFileFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation &quot;{0}&quot; cannot be added to the process model because duplicate operation &quot;{1}&quot; already exists..
        /// </summary>
        public static string OperationCannotBeAdded {
            get {
                return ResourceManager.GetString("OperationCannotBeAdded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Issue with &quot;{0}&quot; Operation Range Definition. Problem with connection.
        ///.
        /// </summary>
        public static string OperationConnection {
            get {
                return ResourceManager.GetString("OperationConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  End.
        /// </summary>
        public static string OperationConnectionEnd {
            get {
                return ResourceManager.GetString("OperationConnectionEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} ({1}-{2}).
        /// </summary>
        public static string OperationConnectionFormat {
            get {
                return ResourceManager.GetString("OperationConnectionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  Start.
        /// </summary>
        public static string OperationConnectionStart {
            get {
                return ResourceManager.GetString("OperationConnectionStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not all resources were deleted.
        /// </summary>
        public static string OperationDeleteFailedTitle {
            get {
                return ResourceManager.GetString("OperationDeleteFailedTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Operation no longer part of production..
        /// </summary>
        public static string OperationEndTooltip {
            get {
                return ResourceManager.GetString("OperationEndTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation Name.
        /// </summary>
        public static string OperationName {
            get {
                return ResourceManager.GetString("OperationName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation first participates in production..
        /// </summary>
        public static string OperationStartTooltip {
            get {
                return ResourceManager.GetString("OperationStartTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} ({1}-{2}).
        /// </summary>
        public static string OperationTreeNameFormat {
            get {
                return ResourceManager.GetString("OperationTreeNameFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation Type.
        /// </summary>
        public static string OperationType {
            get {
                return ResourceManager.GetString("OperationType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Categorize operations by one of your operation types that you have defined in the Operation Type Library and use in multiple operations..
        /// </summary>
        public static string OperationTypeTooltip {
            get {
                return ResourceManager.GetString("OperationTypeTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select jobs to include in optimization.
        /// </summary>
        public static string Optimization_SelectJobs_Prompt {
            get {
                return ResourceManager.GetString("Optimization_SelectJobs_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data Format Wrong.
        /// </summary>
        public static string OptimizationDataFormatWroingTitle {
            get {
                return ResourceManager.GetString("OptimizationDataFormatWroingTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to XML column contain wrong data..
        /// </summary>
        public static string OptimizationDataFormatWrong {
            get {
                return ResourceManager.GetString("OptimizationDataFormatWrong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon OptimizationReportCommand_Icon {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("OptimizationReportCommand_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon OptimizationReportCommand_Icon_Dark {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("OptimizationReportCommand_Icon_Dark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Results.
        /// </summary>
        public static string OptimizationResult {
            get {
                return ResourceManager.GetString("OptimizationResult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to High.
        /// </summary>
        public static string Option_Data_Validation_Gauge_High {
            get {
                return ResourceManager.GetString("Option_Data_Validation_Gauge_High", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low.
        /// </summary>
        public static string Option_Data_Validation_Gauge_Low {
            get {
                return ResourceManager.GetString("Option_Data_Validation_Gauge_Low", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data Validation.
        /// </summary>
        public static string Option_Data_Validation_Title {
            get {
                return ResourceManager.GetString("Option_Data_Validation_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bottom Up.
        /// </summary>
        public static string Options_BottomUp {
            get {
                return ResourceManager.GetString("Options_BottomUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Top of bar value.
        /// </summary>
        public static string Options_ColorBarTopBarValue {
            get {
                return ResourceManager.GetString("Options_ColorBarTopBarValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Production equipment Cost Rate.
        /// </summary>
        public static string Options_CostRate {
            get {
                return ResourceManager.GetString("Options_CostRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Production equipment cost of operation. Multiplies operation time, production cycles and cost per hour to determine the cost of the operation..
        /// </summary>
        public static string Options_CostRate1 {
            get {
                return ResourceManager.GetString("Options_CostRate1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Desired Production Rate.
        /// </summary>
        public static string Options_DesiredProductionRate {
            get {
                return ResourceManager.GetString("Options_DesiredProductionRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Energy Cost.
        /// </summary>
        public static string Options_EnergyConsumptionCostRate {
            get {
                return ResourceManager.GetString("Options_EnergyConsumptionCostRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to High Range Percent.
        /// </summary>
        public static string Options_GaugeHighRangePercent {
            get {
                return ResourceManager.GetString("Options_GaugeHighRangePercent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low Range Percent.
        /// </summary>
        public static string Options_GaugeLowRangePercent {
            get {
                return ResourceManager.GetString("Options_GaugeLowRangePercent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hours per shift.
        /// </summary>
        public static string Options_HoursPerShift {
            get {
                return ResourceManager.GetString("Options_HoursPerShift", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name already exists. Please choose another name..
        /// </summary>
        public static string Options_Invalid_Type_Name {
            get {
                return ResourceManager.GetString("Options_Invalid_Type_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Machine Processing Defaults.
        /// </summary>
        public static string Options_MachineProcessingDefaults_Header {
            get {
                return ResourceManager.GetString("Options_MachineProcessingDefaults_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Material Handling Defaults.
        /// </summary>
        public static string Options_MaterialHandlingDefaults_Header {
            get {
                return ResourceManager.GetString("Options_MaterialHandlingDefaults_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation (on right click).
        /// </summary>
        public static string Options_NewAddedOperationName {
            get {
                return ResourceManager.GetString("Options_NewAddedOperationName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name of Production equipment Operation Type option in right click menu of operation type library in the options panel. A new option with this name is created..
        /// </summary>
        public static string Options_NewAddedOperationName1 {
            get {
                return ResourceManager.GetString("Options_NewAddedOperationName1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Material Transport (on right click).
        /// </summary>
        public static string Options_NewAddedTransportationName {
            get {
                return ResourceManager.GetString("Options_NewAddedTransportationName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name of Material Handling option in right click menu of transportation type library in the options panel. A new option with this name is created..
        /// </summary>
        public static string Options_NewAddedTransportationName1 {
            get {
                return ResourceManager.GetString("Options_NewAddedTransportationName1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of 8 hour shifts.
        /// </summary>
        public static string Options_NumberOfShifts {
            get {
                return ResourceManager.GetString("Options_NumberOfShifts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Part Quantity.
        /// </summary>
        public static string Options_PartQuantity {
            get {
                return ResourceManager.GetString("Options_PartQuantity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Production equipment Uptime %.
        /// </summary>
        public static string Options_PercentUptime {
            get {
                return ResourceManager.GetString("Options_PercentUptime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum Operation Power Consumption.
        /// </summary>
        public static string Options_PowerConsumptionMax {
            get {
                return ResourceManager.GetString("Options_PowerConsumptionMax", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cost Rate $/hr.
        /// </summary>
        public static string Options_ProcessCostRate {
            get {
                return ResourceManager.GetString("Options_ProcessCostRate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Process Time (Seconds).
        /// </summary>
        public static string Options_ProcessTime {
            get {
                return ResourceManager.GetString("Options_ProcessTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select each parameter to apply different default values for different job resource..
        /// </summary>
        public static string Options_SelectionLabel {
            get {
                return ResourceManager.GetString("Options_SelectionLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Setup Cost Rate.
        /// </summary>
        public static string Options_SetupCostRate {
            get {
                return ResourceManager.GetString("Options_SetupCostRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Setup Time (Seconds).
        /// </summary>
        public static string Options_SetupTime {
            get {
                return ResourceManager.GetString("Options_SetupTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Top Down.
        /// </summary>
        public static string Options_TopDown {
            get {
                return ResourceManager.GetString("Options_TopDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transport Speed (ft/sec).
        /// </summary>
        public static string Options_TravelSpeed {
            get {
                return ResourceManager.GetString("Options_TravelSpeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defaults.
        /// </summary>
        public static string OptionsTab_DefaultValues {
            get {
                return ResourceManager.GetString("OptionsTab_DefaultValues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add New Operation Type.
        /// </summary>
        public static string OptionTab_AddNewOperationType {
            get {
                return ResourceManager.GetString("OptionTab_AddNewOperationType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add New Material Flow Type.
        /// </summary>
        public static string OptionTab_AddNewTransportationType {
            get {
                return ResourceManager.GetString("OptionTab_AddNewTransportationType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Property.
        /// </summary>
        public static string OptionTab_ColumnHeader_Property {
            get {
                return ResourceManager.GetString("OptionTab_ColumnHeader_Property", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Units.
        /// </summary>
        public static string OptionTab_ColumnHeader_Units {
            get {
                return ResourceManager.GetString("OptionTab_ColumnHeader_Units", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value.
        /// </summary>
        public static string OptionTab_ColumnHeader_Value {
            get {
                return ResourceManager.GetString("OptionTab_ColumnHeader_Value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bottlenecks.
        /// </summary>
        public static string OptionTab_IndicatorDefault {
            get {
                return ResourceManager.GetString("OptionTab_IndicatorDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Job.
        /// </summary>
        public static string OptionTab_JobDefault {
            get {
                return ResourceManager.GetString("OptionTab_JobDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation.
        /// </summary>
        public static string OptionTab_OperationDefault {
            get {
                return ResourceManager.GetString("OptionTab_OperationDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shift.
        /// </summary>
        public static string OptionTab_ShiftDefault {
            get {
                return ResourceManager.GetString("OptionTab_ShiftDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Station.
        /// </summary>
        public static string OptionTab_StationDefault {
            get {
                return ResourceManager.GetString("OptionTab_StationDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Material Flow.
        /// </summary>
        public static string OptionTab_TransportationDefault {
            get {
                return ResourceManager.GetString("OptionTab_TransportationDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parent Product.
        /// </summary>
        public static string ParentProduct {
            get {
                return ResourceManager.GetString("ParentProduct", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Part (Loaded Resource).
        /// </summary>
        public static string Part {
            get {
                return ResourceManager.GetString("Part", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Part Name.
        /// </summary>
        public static string PartName {
            get {
                return ResourceManager.GetString("PartName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete resource.
        /// </summary>
        public static string PartPath_DeleteResource {
            get {
                return ResourceManager.GetString("PartPath_DeleteResource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit Material Flow.
        /// </summary>
        public static string PartPath_EditConnection {
            get {
                return ResourceManager.GetString("PartPath_EditConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next resource.
        /// </summary>
        public static string PartPath_NextResource {
            get {
                return ResourceManager.GetString("PartPath_NextResource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select resource.
        /// </summary>
        public static string PartPath_SelectResource {
            get {
                return ResourceManager.GetString("PartPath_SelectResource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Part Quantity.
        /// </summary>
        public static string PartQuantity {
            get {
                return ResourceManager.GetString("PartQuantity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quantity of Parts that the Station will produce..
        /// </summary>
        public static string PartQuantityTooltip {
            get {
                return ResourceManager.GetString("PartQuantityTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set percentage of time that a Station is productive. Does not include material waiting time..
        /// </summary>
        public static string PercentUptimeTooltip {
            get {
                return ResourceManager.GetString("PercentUptimeTooltip", resourceCulture);
            }
        }
         
        /// <summary>
        ///   Looks up a localized string similar to Analysis Export Settings.
        /// </summary>
        public static string Placement_Option_Title {
            get {
                return ResourceManager.GetString("Placement_Option_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon PointCloudAttachCommand_Icon {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("PointCloudAttachCommand_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon PointCloudAttachCommand_Icon_Dark {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("PointCloudAttachCommand_Icon_Dark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon PointCloudReCapCommand_Icon {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("PointCloudReCapCommand_Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon PointCloudReCapCommand_Icon_Dark {
            get {
                return (System.Drawing.Icon)ResourceManager.GetObject("PointCloudReCapCommand_Icon_Dark", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Point Cloud Visibility.
        /// </summary>
        public static string PointCloudSVIndicator {
            get {
                return ResourceManager.GetString("PointCloudSVIndicator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hidden.
        /// </summary>
        public static string PointCloudSVIndicator_Off {
            get {
                return ResourceManager.GetString("PointCloudSVIndicator_Off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Visible.
        /// </summary>
        public static string PointCloudSVIndicator_On {
            get {
                return ResourceManager.GetString("PointCloudSVIndicator_On", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Toggle PointCloud visibility on or off for Spatial Visualization Tool view.
        /// </summary>
        public static string PointCloudSVLabel {
            get {
                return ResourceManager.GetString("PointCloudSVLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The provided output is invalid to be converted to asset chain. The curve needs to be a simple closed polyline..
        /// </summary>
        public static string PolylineConvertToAssetChainStutus_InvalidClose {
            get {
                return ResourceManager.GetString("PolylineConvertToAssetChainStutus_InvalidClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The provided output is invalid to be converted to asset chain. Probably some segments of the path contains duplicated points..
        /// </summary>
        public static string PolylineConvertToAssetChainStutus_InvalidLine {
            get {
                return ResourceManager.GetString("PolylineConvertToAssetChainStutus_InvalidLine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The provided output is invalid to be converted to asset chain. We only allow a polyline that contains both lines and arc segments connected by line-arc or arc-line. Our SVT doesn&apos;t recognize curve based on arc only..
        /// </summary>
        public static string PolylineConvertToAssetChainStutus_InvalidLineArc {
            get {
                return ResourceManager.GetString("PolylineConvertToAssetChainStutus_InvalidLineArc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The curve pattern set is valid and can be converted to Asset chain..
        /// </summary>
        public static string PolylineConvertToAssetChainStutus_OK {
            get {
                return ResourceManager.GetString("PolylineConvertToAssetChainStutus_OK", resourceCulture);
            }
        }
    }
}
