// Stand-in for the spreadsheet program: a worksheet, its cells and the cells its XML maps fill.
using System;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Spreadsheet
{
    public sealed class Worksheet
    {
        internal readonly Workbook Workbook;
        internal readonly WorksheetPart Part;

        internal Worksheet(Workbook workbook, string name, WorksheetPart part)
        {
            Workbook = workbook;
            Name = name;
            Part = part;
        }

        public string Name { get; }

        /// <summary>All the sheet's cells: Cells[row, column] is one cell (from 1).</summary>
        public Range Cells => new Range(this, 1, 1);

        /// <summary>The cells mapped to the XPath: a table column's data rows, or a single mapped cell; null when none is.</summary>
        public Range XmlMapQuery(string xpath)
        {
            foreach (var table in XmlMap.Tables(this))
            {
                var column = table.Columns.FirstOrDefault(c => c.XPath == xpath);
                if (column != null) return new Range(this, table.FirstDataRow, column.Column);
            }
            var cell = XmlMap.SingleCells(this).FirstOrDefault(c => c.XPath == xpath);
            return cell == null ? null : new Range(this, cell.Row, cell.Column);
        }

        /// <summary>The value of the cell: text, a number, true or false; null when it is empty.</summary>
        internal object GetValue(int row, int column)
        {
            var cell = GetCell(row, column, false);
            var text = cell?.CellValue?.Text;
            var type = cell?.DataType?.Value;
            if (type == CellValues.InlineString) return cell.InlineString?.InnerText;
            if (text == null) return null;
            if (type == null || type == CellValues.Number) return double.Parse(text, CultureInfo.InvariantCulture);
            if (type == CellValues.Boolean) return text == "1";
            if (type == CellValues.SharedString)
                return Workbook.Document.WorkbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ElementAt(int.Parse(text, CultureInfo.InvariantCulture)).InnerText;
            return text;
        }

        /// <summary>Sets the cell's value: a number, true or false, else text; null empties it.</summary>
        internal void SetValue(int row, int column, object value)
        {
            var cell = GetCell(row, column, true);
            cell.CellFormula = null;
            cell.CellValue = null;
            cell.InlineString = null;
            cell.DataType = null;
            if (value is bool flag)
            {
                cell.DataType = CellValues.Boolean;
                cell.CellValue = new CellValue(flag ? "1" : "0");
            }
            else if (value is double || value is float || value is decimal || value is int || value is long || value is short)
                cell.CellValue = new CellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
            else if (value != null)
            {
                cell.DataType = CellValues.InlineString;
                cell.InlineString = new InlineString(new Text(Convert.ToString(value, CultureInfo.InvariantCulture)));
            }
        }

        /// <summary>The cell at the row and column; made, in its place among the others, when asked to.</summary>
        Cell GetCell(int row, int column, bool create)
        {
            var sheetData = Part.Worksheet.GetFirstChild<SheetData>();
            var rowElement = sheetData.Elements<Row>().FirstOrDefault(r => r.RowIndex == (uint)row);
            if (rowElement == null)
            {
                if (!create) return null;
                rowElement = new Row { RowIndex = (uint)row };
                sheetData.InsertBefore(rowElement, sheetData.Elements<Row>().FirstOrDefault(r => r.RowIndex > (uint)row));
            }
            var reference = Reference(row, column);
            var cell = rowElement.Elements<Cell>().FirstOrDefault(c => c.CellReference == reference);
            if (cell == null && create)
            {
                cell = new Cell { CellReference = reference };
                rowElement.InsertBefore(cell, rowElement.Elements<Cell>().FirstOrDefault(c => ParseReference(c.CellReference).Column > column));
            }
            return cell;
        }

        internal static string Reference(int row, int column)
        {
            var name = string.Empty;
            for (; column > 0; column = (column - 1) / 26) name = (char)('A' + (column - 1) % 26) + name;
            return name + row.ToString(CultureInfo.InvariantCulture);
        }

        internal static (int Row, int Column) ParseReference(string reference)
        {
            int column = 0, i = 0;
            for (; i < reference.Length && char.IsLetter(reference[i]); i++) column = column * 26 + char.ToUpperInvariant(reference[i]) - 'A' + 1;
            return (int.Parse(reference.Substring(i).Replace("$", string.Empty), CultureInfo.InvariantCulture), column);
        }
    }

    /// <summary>Cells from a top-left cell on: its Value is that cell's; [row, column] is a cell counted from it (from 1).</summary>
    public sealed class Range
    {
        readonly Worksheet m_worksheet;

        internal Range(Worksheet worksheet, int row, int column)
        {
            m_worksheet = worksheet;
            Row = row;
            Column = column;
        }

        public int Row { get; }

        public int Column { get; }

        public Range this[int row, int column] => new Range(m_worksheet, Row + row - 1, Column + column - 1);

        public object Value
        {
            get { return m_worksheet.GetValue(Row, Column); }
            set { m_worksheet.SetValue(Row, Column, value); }
        }
    }
}
