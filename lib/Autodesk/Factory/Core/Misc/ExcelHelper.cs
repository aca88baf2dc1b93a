using System;
using System.IO;
using System.Reflection;
using Microsoft.VisualBasic;
using Microsoft.Win32;

namespace Autodesk.Factory.Core.Misc
{
    /// <summary>
    /// Drives the spreadsheet program through automation. The program is installed when the user's registry names its
    /// program file (Software\Factory\Spreadsheet, value Program) and that file exists; its application class (ProgId
    /// ApplicationProgId) is made with CreateObject on first use. A helper made for a workbook file opens it, fills it or
    /// saves its data through the workbook's XML maps, and closes it.
    /// </summary>
    public sealed class ExcelHelper : IDisposable
    {
        const string ApplicationProgId = "Excel.Application";

        /// <summary>The program's file format of the 97-2003 workbook (.xls); its other default is the .xlsx workbook.</summary>
        const int Excel8FileFormat = 56;

        readonly string m_fileName;
        object m_application;
        dynamic m_workbook;

        static string ProgramPath => Registry.CurrentUser.OpenSubKey(@"Software\Factory\Spreadsheet")?.GetValue("Program") as string;

        public ExcelHelper()
        {
        }

        /// <summary>A helper for the workbook file.</summary>
        public ExcelHelper(string fileName)
        {
            m_fileName = fileName;
        }

        public static bool ExcelInstalled => File.Exists(ProgramPath);

        /// <summary>The program's application object, the program started on first use.</summary>
        public dynamic ExcelApplication
        {
            get
            {
                if (m_application == null)
                {
                    Assembly.LoadFrom(ProgramPath);
                    m_application = Interaction.CreateObject(ApplicationProgId);
                }
                return m_application;
            }
        }

        /// <summary>The extension of the program's default file format.</summary>
        public string GetDefaultExcelFileExtension() => (int)ExcelApplication.DefaultSaveFormat == Excel8FileFormat ? ".xls" : ".xlsx";

        /// <summary>Opens the helper's workbook file; a missing file is an argument error.</summary>
        public void OpenWorkbook()
        {
            if (!File.Exists(m_fileName))
                throw new ArgumentException("The workbook file " + m_fileName + " does not exist.");
            m_workbook = ExcelApplication.Workbooks.Open(m_fileName);
        }

        /// <summary>Imports the XML file into the open workbook through its XML map of that name.</summary>
        public void ImportXmlWithXmlMap(string xmlFileName, string mapName)
        {
            m_workbook.XmlMaps[mapName].Import(xmlFileName);
        }

        /// <summary>Saves the data of the open workbook's XML map of that name as an XML file.</summary>
        public void SaveasXml(string xmlFileName, string mapName)
        {
            m_workbook.XmlMaps[mapName].Export(xmlFileName, true);
        }

        /// <summary>Saves and closes the open workbook.</summary>
        public void CloseWorkbook()
        {
            m_workbook.Close(true);
            m_workbook = null;
        }

        /// <summary>Closes the workbook still open, unsaved, and quits the program.</summary>
        public void Dispose()
        {
            if (m_workbook != null)
            {
                m_workbook.Close(false);
                m_workbook = null;
            }
            if (m_application != null)
            {
                ((dynamic)m_application).Quit();
                m_application = null;
            }
        }
    }
}
