using System;
using System.IO;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.FactoryHost;
using Autodesk.Factory.FileManagementSystem.Common;

namespace Autodesk.Factory.DataManagement
{
    /// <summary>The factory model of a layout kept in its data file, with the unit system it was made in.</summary>
    public class LayoutData
    {
        public UnitType UnitType { get; set; }
        public FactoryModel Model { get; set; }
    }

    /// <summary>
    /// Keeps the data of layouts that lie in the data management workspace (the folder of the signed-in vault's files; none
    /// while nobody is signed in, and then no layout is managed).
    /// </summary>
    public static partial class DataManagementSystem
    {
        public static string WorkspaceFolder { get; set; }

        /// <summary>Adjusts a factory model just read from a layout's data file, before the drawing is brought up to it.</summary>
        public static Action<FactoryModel> AfterDataModelLoadedFromStorage { get; set; }

        /// <summary>Adjusts a factory model just before it is written to a layout's data file.</summary>
        public static Action<FactoryModel> BeforeDataModelSavedToStorage { get; set; }

        public static bool CanManageData(this string layoutPath) =>
            !string.IsNullOrEmpty(WorkspaceFolder) && !string.IsNullOrEmpty(layoutPath) &&
            Path.GetFullPath(layoutPath).StartsWith(Path.GetFullPath(WorkspaceFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Brings the drawing up to the layout's data file (read back as saved); with onlyWhenNewer, a data file not newer
        /// than the drawing's file is already in it and is skipped. Whether the drawing was updated.
        /// </summary>
        public static bool UpdateDocumentFromDataModel(this string layoutPath, Database database, bool onlyWhenNewer)
        {
            var dataFile = FactoryFileManagementSystem.GetDataFilePath(layoutPath);
            if (!File.Exists(dataFile) || (onlyWhenNewer && File.Exists(layoutPath) && File.GetLastWriteTimeUtc(dataFile) <= File.GetLastWriteTimeUtc(layoutPath)))
                return false;
            LayoutData data;
            using (var reader = new StreamReader(dataFile))
                data = (LayoutData)new XmlSerializer(typeof(LayoutData)).Deserialize(reader);
            AfterDataModelLoadedFromStorage?.Invoke(data.Model);
            Host.FactoryDataModelHandler.UpdateFromDataModel(database, data.Model);
            return true;
        }

        public static void SaveFactoryModelForLayout(string layoutPath, FactoryModel model, UnitType unitType)
        {
            BeforeDataModelSavedToStorage?.Invoke(model);
            using (var writer = new StreamWriter(FactoryFileManagementSystem.GetDataFilePath(layoutPath)))
                new XmlSerializer(typeof(LayoutData)).Serialize(writer, new LayoutData { UnitType = unitType, Model = model });
        }
    }
}
