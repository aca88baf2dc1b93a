// Stand-in for the spreadsheet program: the workbook's XML maps (xl/xmlMaps.xml), each binding XPaths of one root element to table columns (a row per repeating element) and single cells; data is imported into those cells and exported from them as XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Spreadsheet
{
    /// <summary>The workbook's XML maps, by position (from 1) or name; Item[index] as automation callers write it.</summary>
    public sealed class XmlMaps
    {
        readonly List<XmlMap> m_maps;

        internal XmlMaps(Workbook workbook)
        {
            var mapInfo = workbook.Document.WorkbookPart.CustomXmlMappingsPart?.MapInfo;
            m_maps = (mapInfo?.Elements<Map>() ?? Enumerable.Empty<Map>()).Select(map => new XmlMap(workbook, map)).ToList();
        }

        public XmlMaps Item => this;

        public int Count => m_maps.Count;

        [IndexerName("Index")]
        public XmlMap this[object index] =>
            (index is string name ? m_maps.FirstOrDefault(map => map.Name == name) : m_maps.ElementAtOrDefault(Convert.ToInt32(index) - 1))
            ?? throw new ArgumentException("The workbook has no XML map " + index + ".");

        internal XmlMap ForRootElement(string rootElement) =>
            m_maps.FirstOrDefault(map => map.RootElement == rootElement) ?? throw new ArgumentException("The workbook has no XML map of " + rootElement + ".");
    }

    public sealed class XmlMap
    {
        internal const int Success = 0;
        const string NoDataMessage = "The XML map that you have selected does not contain any data. To save or export, at least one mapped element must contain data.";
        static readonly string[] NumericTypes = "double decimal float integer int long short byte unsignedInt unsignedLong unsignedShort unsignedByte positiveInteger negativeInteger nonNegativeInteger nonPositiveInteger".Split(' ');

        readonly Workbook m_workbook;
        readonly uint m_id;

        internal XmlMap(Workbook workbook, Map map)
        {
            m_workbook = workbook;
            m_id = map.ID.Value;
            Name = map.Name;
            RootElement = map.RootElement;
        }

        public string Name { get; }

        public string RootElement { get; }

        /// <summary>Imports the XML file into the cells mapped: each table's rows are replaced by one row per repeating element.</summary>
        public int Import(string url)
        {
            // Here Import takes only the file and always replaces each mapped table's rows with
            // the imported ones. Excel's XmlMap.Import also takes an optional Overwrite argument,
            // and when it is False the new rows are appended to the table's existing data instead.
            var document = new XmlDocument();
            document.Load(url);
            Import(document);
            return Success;
        }

        /// <summary>Writes the mapped cells' data as an XML file: fails when no mapped cell holds data.</summary>
        public int Export(string url, bool overwrite)
        {
            // Here Overwrite must always be passed, whereas in Excel's XmlMap.Export it is an
            // optional argument.
            if (!overwrite && File.Exists(url)) throw new IOException("The file " + url + " exists.");
            var document = new XmlDocument();
            var hasData = false;
            foreach (var worksheet in m_workbook.AllWorksheets())
            {
                foreach (var cell in SingleCells(worksheet).Where(c => c.MapId == m_id))
                {
                    var value = worksheet.GetValue(cell.Row, cell.Column);
                    hasData |= value != null;
                    SetText(Node(document, document, cell.XPath.Split('/').Skip(1), false), value);
                }
                foreach (var table in Tables(worksheet).Where(t => t.MapId == m_id))
                {
                    for (var row = table.FirstDataRow; row <= table.LastRow; row++)
                    {
                        var values = table.Columns.Select(c => worksheet.GetValue(row, c.Column)).ToList();
                        if (values.All(v => v == null)) continue;
                        hasData = true;
                        var element = Node(document, document, table.RowPath, true);
                        for (var i = 0; i < values.Count; i++)
                            SetText(Node(document, element, table.Columns[i].RelativePath, false), values[i]);
                    }
                }
            }
            if (!hasData) throw new COMException(NoDataMessage);
            using (var writer = XmlWriter.Create(url, new XmlWriterSettings { Indent = true }))
                document.Save(writer);
            return Success;
        }

        internal void Import(XmlDocument data)
        {
            foreach (var worksheet in m_workbook.AllWorksheets())
            {
                foreach (var cell in SingleCells(worksheet).Where(c => c.MapId == m_id))
                    worksheet.SetValue(cell.Row, cell.Column, Value(data.SelectSingleNode(cell.XPath), cell.DataType));
                foreach (var table in Tables(worksheet).Where(t => t.MapId == m_id))
                {
                    for (var row = table.FirstDataRow; row <= table.LastRow; row++)
                        foreach (var column in table.Columns) worksheet.SetValue(row, column.Column, null);
                    var rows = data.SelectNodes("/" + string.Join("/", table.RowPath)).Cast<XmlNode>().ToList();
                    for (var i = 0; i < rows.Count; i++)
                        foreach (var column in table.Columns)
                            worksheet.SetValue(table.FirstDataRow + i, column.Column, Value(rows[i].SelectSingleNode(string.Join("/", column.RelativePath.DefaultIfEmpty("."))), column.DataType));
                    table.SetLastRow(table.FirstDataRow + Math.Max(rows.Count, 1) - 1);
                }
            }
        }

        static object Value(XmlNode node, string dataType)
        {
            if (node == null) return null;
            if (dataType == "boolean") return XmlConvert.ToBoolean(node.InnerText.Trim());
            if (NumericTypes.Contains(dataType) && double.TryParse(node.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) return number;
            return node.InnerText;
        }

        static void SetText(XmlNode node, object value)
        {
            node.InnerText = value is double number ? XmlConvert.ToString(number) : value is bool flag ? XmlConvert.ToString(flag) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The node at the path of steps under the parent, made where missing; the last step always made new when asked.</summary>
        static XmlNode Node(XmlDocument document, XmlNode parent, IEnumerable<string> steps, bool newLast)
        {
            var list = steps.ToList();
            for (var i = 0; i < list.Count; i++)
            {
                var step = list[i];
                if (step.StartsWith("@", StringComparison.Ordinal))
                    return ((XmlElement)parent).GetAttributeNode(step.Substring(1)) ?? ((XmlElement)parent).SetAttributeNode(step.Substring(1), string.Empty);
                var child = newLast && i == list.Count - 1 ? null : parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.Name == step);
                parent = child ?? parent.AppendChild(document.CreateElement(step));
            }
            return parent;
        }

        internal static IEnumerable<MappedTable> Tables(Worksheet worksheet) =>
            worksheet.Part.TableDefinitionParts.Select(part => new MappedTable(part.Table))
                .Where(table => table.Columns.Count > 0).ToList();

        internal static IEnumerable<MappedCell> SingleCells(Worksheet worksheet) =>
            (worksheet.Part.SingleCellTablePart?.SingleXmlCells.Elements<SingleXmlCell>() ?? Enumerable.Empty<SingleXmlCell>())
                .Select(cell => new MappedCell(cell)).ToList();

        /// <summary>A single cell mapped to an XPath.</summary>
        internal sealed class MappedCell
        {
            internal MappedCell(SingleXmlCell cell)
            {
                (Row, Column) = Worksheet.ParseReference(cell.CellReference);
                var properties = cell.XmlCellProperties.XmlProperties;
                MapId = properties.MapId.Value;
                XPath = properties.XPath;
                DataType = properties.XmlDataType.InnerText;
            }

            internal int Row { get; }
            internal int Column { get; }
            internal uint MapId { get; }
            internal string XPath { get; }
            internal string DataType { get; }
        }

        /// <summary>A table whose columns are mapped: a data row per repeating element (the steps its columns' XPaths share).</summary>
        internal sealed class MappedTable
        {
            readonly Table m_table;

            internal MappedTable(Table table)
            {
                m_table = table;
                var area = table.Reference.Value.Split(':');
                var (top, left) = Worksheet.ParseReference(area[0]);
                LastRow = Worksheet.ParseReference(area[area.Length - 1]).Row;
                FirstDataRow = top + (int)(table.HeaderRowCount?.Value ?? 1);
                var mapped = table.TableColumns.Elements<TableColumn>().Select((column, i) => (column.XmlColumnProperties, Column: left + i))
                    .Where(c => c.XmlColumnProperties != null).ToList();
                var paths = mapped.Select(c => c.XmlColumnProperties.XPath.Value.Split('/').Skip(1).ToList()).ToList();
                RowPath = paths.Count == 0 ? new List<string>() : paths[0].TakeWhile((step, i) => paths.All(p => p.Count > i && p[i] == step)).ToList();
                Columns = mapped.Select((c, i) => new MappedColumn(c.Column, c.XmlColumnProperties.XPath, paths[i].Skip(RowPath.Count).ToList(), c.XmlColumnProperties.XmlDataType.InnerText)).ToList();
                MapId = mapped.Select(c => c.XmlColumnProperties.MapId.Value).FirstOrDefault();
            }

            internal uint MapId { get; }
            internal int FirstDataRow { get; }
            internal int LastRow { get; private set; }
            internal List<string> RowPath { get; }
            internal List<MappedColumn> Columns { get; }

            /// <summary>The table (and its filter) reaches down to the row.</summary>
            internal void SetLastRow(int row)
            {
                var area = m_table.Reference.Value.Split(':');
                var end = Worksheet.ParseReference(area[area.Length - 1]);
                m_table.Reference = area[0] + ":" + Worksheet.Reference(row, end.Column);
                if (m_table.AutoFilter != null) m_table.AutoFilter.Reference = m_table.Reference.Value;
                LastRow = row;
            }
        }

        internal sealed class MappedColumn
        {
            internal MappedColumn(int column, string xpath, List<string> relativePath, string dataType)
            {
                Column = column;
                XPath = xpath;
                RelativePath = relativePath;
                DataType = dataType;
            }

            internal int Column { get; }
            internal string XPath { get; }
            internal List<string> RelativePath { get; }
            internal string DataType { get; }
        }
    }
}
