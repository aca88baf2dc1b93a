// Stand-in for the spreadsheet program, reached through automation (ProgId Excel.Application): it opens, fills, reads and saves workbook files (.xlsx and templates in the same format) for real through the Open XML SDK.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Spreadsheet
{
    /// <summary>The program's application object.</summary>
    [ProgId("Excel.Application")]
    public sealed class Application
    {
        /// <summary>The file format new workbooks are saved in: the Open XML workbook (.xlsx).</summary>
        public const int OpenXmlWorkbookFormat = 51;

        public Application() { Workbooks = new Workbooks(); }

        public Workbooks Workbooks { get; }

        public int DefaultSaveFormat => OpenXmlWorkbookFormat;

        /// <summary>Closes the open workbooks without saving them.</summary>
        public void Quit()
        {
            foreach (var workbook in Workbooks.OpenWorkbooks.ToList()) workbook.Close(false);
        }
    }

    /// <summary>The open workbooks.</summary>
    public sealed class Workbooks
    {
        internal readonly List<Workbook> OpenWorkbooks = new List<Workbook>();

        /// <summary>A new workbook holding a copy of the template file's sheets, maps and data; it has no file until saved.</summary>
        public Workbook Add(string template) => Opened(new Workbook(this, template, null));

        /// <summary>A new workbook with one empty worksheet (Sheet1); it has no file until saved.</summary>
        public Workbook Add() => Opened(new Workbook(this, null, null));

        /// <summary>Opens the workbook file; it is saved back there by Save or Close(true).</summary>
        public Workbook Open(string fileName) => Opened(new Workbook(this, fileName, Path.GetFullPath(fileName)));

        Workbook Opened(Workbook workbook)
        {
            OpenWorkbooks.Add(workbook);
            return workbook;
        }
    }

    /// <summary>A workbook, kept in memory while it is open.</summary>
    public sealed class Workbook
    {
        readonly Workbooks m_workbooks;
        readonly MemoryStream m_stream = new MemoryStream();
        internal readonly SpreadsheetDocument Document;

        internal Workbook(Workbooks workbooks, string sourceFile, string fullName)
        {
            m_workbooks = workbooks;
            var bytes = sourceFile == null ? BlankWorkbook() : File.ReadAllBytes(sourceFile);
            m_stream.Write(bytes, 0, bytes.Length);
            Document = SpreadsheetDocument.Open(m_stream, true);
            if (Document.DocumentType != DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook)
                Document.ChangeDocumentType(DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook);
            FullName = fullName;
            XmlMaps = new XmlMaps(this);
            Worksheets = new Sheets(this);
        }

        static byte[] BlankWorkbook()
        {
            var stream = new MemoryStream();
            using (var document = SpreadsheetDocument.Create(stream, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                worksheetPart.Worksheet = new DocumentFormat.OpenXml.Spreadsheet.Worksheet(new SheetData());
                workbookPart.Workbook = new DocumentFormat.OpenXml.Spreadsheet.Workbook(new DocumentFormat.OpenXml.Spreadsheet.Sheets(
                    new Sheet { Name = "Sheet1", SheetId = 1, Id = workbookPart.GetIdOfPart(worksheetPart) }));
            }
            return stream.ToArray();
        }

        /// <summary>The workbook's file; null for a new workbook not saved yet.</summary>
        public string FullName { get; private set; }

        public XmlMaps XmlMaps { get; }

        public Sheets Worksheets { get; }

        /// <summary>
        /// Imports the XML data through the workbook's map whose root element is the data's root element, handed back
        /// (as an automation variant: callers pass their untyped variable).
        /// </summary>
        public int XmlImportXml(string data, out object importMap)
        {
            var document = new System.Xml.XmlDocument();
            document.LoadXml(data);
            var map = XmlMaps.ForRootElement(document.DocumentElement.LocalName);
            map.Import(document);
            importMap = map;
            return XmlMap.Success;
        }

        public void Save() => SaveAs(FullName);

        public void SaveAs(string fileName)
        {
            fileName = Path.GetFullPath(fileName);
            Document.Clone(fileName).Dispose();
            FullName = fileName;
        }

        public void Close(bool saveChanges)
        {
            if (!m_workbooks.OpenWorkbooks.Remove(this)) return;
            if (saveChanges) Save();
            Document.Dispose();
        }

        internal IEnumerable<Worksheet> AllWorksheets() => Worksheets.All;
    }

    /// <summary>The workbook's worksheets, by position (from 1) or name; Item[index] as automation callers write it.</summary>
    public sealed class Sheets
    {
        internal readonly List<Worksheet> All;

        internal Sheets(Workbook workbook)
        {
            var workbookPart = workbook.Document.WorkbookPart;
            All = workbookPart.Workbook.Sheets.Elements<Sheet>()
                .Select(sheet => new Worksheet(workbook, sheet.Name, (WorksheetPart)workbookPart.GetPartById(sheet.Id))).ToList();
        }

        public Sheets Item => this;

        public int Count => All.Count;

        [IndexerName("Index")]
        public Worksheet this[object index] =>
            (index is string name ? All.FirstOrDefault(sheet => sheet.Name == name) : All.ElementAtOrDefault(Convert.ToInt32(index) - 1))
            ?? throw new ArgumentException("The workbook has no worksheet " + index + ".");
    }
}
