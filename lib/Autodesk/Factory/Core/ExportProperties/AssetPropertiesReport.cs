using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.FactoryHost;

namespace Autodesk.Factory.Core.ExportProperties
{
    /// <summary>
    /// The asset property report: a workbook whose first worksheet holds a row per asset instance of a layout, its id
    /// (column InstanceID) and then a column per property ("group.name"), written and read through the spreadsheet program.
    /// </summary>
    public static class ExportAssetPropertiesUtil
    {
        internal const string InstanceIdHeader = "InstanceID";

        /// <summary>Writes the layout's instances and their properties (only the custom ones when asked) to a new workbook file.</summary>
        public static void Export(FactoryLayoutModel layoutModel, string fileName, bool customPropertiesOnly)
        {
            var columns = new List<string>();
            foreach (FactoryAssetInstanceModel instance in layoutModel.AssetInstanceList)
                foreach (PropertyGroup group in Groups(instance, customPropertiesOnly))
                    columns.AddRange(group.Properties.Select(p => Header(group, p)).Where(header => !columns.Contains(header)).Distinct());

            using (var excel = new ExcelHelper())
            {
                dynamic workbook = excel.ExcelApplication.Workbooks.Add();
                try
                {
                    dynamic sheet = workbook.Worksheets.Item[1];
                    sheet.Cells[1, 1].Value = InstanceIdHeader;
                    for (int column = 0; column < columns.Count; column++)
                        sheet.Cells[1, column + 2].Value = columns[column];
                    int row = 2;
                    foreach (FactoryAssetInstanceModel instance in layoutModel.AssetInstanceList)
                    {
                        sheet.Cells[row, 1].Value = instance.EntityId;
                        foreach (PropertyGroup group in Groups(instance, customPropertiesOnly))
                            foreach (Property property in group.Properties)
                                sheet.Cells[row, columns.IndexOf(Header(group, property)) + 2].Value = property.Value;
                        row++;
                    }
                    workbook.SaveAs(fileName);
                }
                finally
                {
                    workbook.Close(false);
                }
            }
        }

        static IEnumerable<PropertyGroup> Groups(FactoryAssetInstanceModel instance, bool customPropertiesOnly)
        {
            if (!customPropertiesOnly)
                return instance.InstanceProperties.InstancePropertyGroups;
            PropertyGroup custom = instance.InstanceProperties.CustomPropertiesGroup(false);
            return custom == null ? Enumerable.Empty<PropertyGroup>() : new[] { custom };
        }

        static string Header(PropertyGroup group, Property property) => group.InvariantName + "." + property.InvariantName;
    }

    /// <summary>Reads an asset property report back: each property value that differs from the instance's is written onto the instance.</summary>
    public static class ImportAssetPropertiesUtil
    {
        /// <summary>
        /// Writes the report's values onto the layout's instances (found by id) in the drawing; values of properties an
        /// instance doesn't have, and rows of instances the layout doesn't have, are left out.
        /// </summary>
        public static void Import(FactoryLayoutModel layoutModel, string fileName)
        {
            using (var excel = new ExcelHelper())
            {
                dynamic workbook = excel.ExcelApplication.Workbooks.Open(fileName);
                try
                {
                    dynamic sheet = workbook.Worksheets.Item[1];
                    var headers = new List<string>();
                    for (object header = sheet.Cells[1, 2].Value; header != null; header = sheet.Cells[1, headers.Count + 2].Value)
                        headers.Add(Convert.ToString(header, CultureInfo.InvariantCulture));

                    for (int row = 2; ; row++)
                    {
                        object id = sheet.Cells[row, 1].Value;
                        if (id == null)
                            break;
                        FactoryAssetInstanceModel instance = layoutModel.AssetInstanceList.FirstOrDefault(i => i.EntityId == Convert.ToString(id, CultureInfo.InvariantCulture));
                        if (instance == null)
                            continue;
                        for (int column = 0; column < headers.Count; column++)
                        {
                            object cell = sheet.Cells[row, column + 2].Value;
                            SetProperty(instance, headers[column], Convert.ToString(cell, CultureInfo.InvariantCulture) ?? string.Empty);
                        }
                    }
                }
                finally
                {
                    workbook.Close(false);
                }
            }
        }

        static void SetProperty(FactoryAssetInstanceModel instance, string header, string value)
        {
            int separator = header.IndexOf('.');
            if (separator < 0)
                return;
            string groupName = header.Substring(0, separator);
            string name = header.Substring(separator + 1);
            Property property = instance.InstanceProperties.InstancePropertyGroups.FirstOrDefault(g => g.InvariantName == groupName)?
                .Properties.FirstOrDefault(p => p.InvariantName == name);
            if (property == null || (property.Value ?? string.Empty) == value)
                return;
            property.Value = value;
            property.ExpressionResult = value;
            Host.FactoryDataModelHandler.AddAssetInstanceProperty(instance.NativeObject, groupName, new Property(property, true));
        }
    }
}
