/*
 * Asks the user for a file path to open or to save. Each method reads the FILEDIA system variable
 * and either shows a Windows Forms dialog owned by the AutoCAD main window or prompts on the
 * AutoCAD command line through the active document's editor. The command-line branches keep
 * prompting until they get an acceptable path or the prompt ends with any status other than OK.
 * The two methods share no state, and a null result means no path was chosen.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.AssetService.Utility;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.Core.Wpf.Dialogs;



namespace Autodesk.Factory.AutoCAD.Addin.Utilities
{
    /// <summary>
    /// Utility for exporting report.
    /// </summary>
    public static class ACADExportReportUtil
    {        /// <summary>
             /// Prompts the user for a File Open location
             /// </summary>
             /// <param name="fileFilter">file filter e.g. JSON Files (*.json)|*.json</param>
             /// <param name="fileDlgTitle">the title for the dialog</param>
             /// <returns>file path </returns>
        public static string PromptForOpenFile(string fileFilter, string fileDlgTitle)
        {
            Autodesk.AutoCAD.ApplicationServices.Document activeDocument = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

            // Only a FILEDIA value of exactly 1 shows the dialog; every other value takes the
            // command-line branch.
            int nFileDlg = Convert.ToInt32(Application.GetSystemVariable("FILEDIA"));

            if (nFileDlg == 1)  // GUI dlg
            {
                using (System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog())
                {
                    dlg.Title = fileDlgTitle;
                    dlg.Filter = fileFilter;
                    dlg.FilterIndex = 1;
                    dlg.FileName = string.Empty;

                    // WindowWrapper makes AutoCAD's main window the dialog's owner; any result
                    // other than OK falls through to the final null return.
                    if (dlg.ShowDialog(new WindowWrapper(Application.MainWindow.Handle)) == System.Windows.Forms.DialogResult.OK)
                    {
                        return dlg.FileName;
                    }
                }
            }
            else
            {
                // FILEDIA==0:Command line
                PromptOpenFileOptions openOpt = new PromptOpenFileOptions("\n" + Resources.Import_FileName_Prompt);
                openOpt.PreferCommandLine = true;
                openOpt.DialogCaption = fileDlgTitle;
                openOpt.Filter = fileFilter;
                openOpt.FilterIndex = 1;

                // The start folder is set only when the drawing has been saved, since an unsaved
                // drawing's Filename does not point to the user's folder.
                if (activeDocument.IsSaved())
                {
                    openOpt.InitialDirectory = Path.GetDirectoryName(activeDocument.Database.Filename);
                }

                Editor ed = activeDocument.Editor;
                PromptFileNameResult fileNameResult = ed.GetFileNameForOpen(openOpt);

                // A path that does not exist prints a message and asks again; the loop ends with
                // null once the prompt returns any status other than OK.
                while (fileNameResult.Status == PromptStatus.OK)
                {
                    // Surrounding whitespace is trimmed before the existence check, so input like
                    // " C:\a.json " is tested as "C:\a.json".
                    string inFilePath = fileNameResult.StringResult.Trim();

                    if (File.Exists(inFilePath))
                    {
                        return inFilePath;
                    }

                    ed.WriteLineMessage(Resources.Import_FileNameInvalid);
                    fileNameResult = ed.GetFileNameForOpen(openOpt);
                }
            }

            return null;
        }

        /// <summary>
        /// Prompts the user for a SaveAs file location
        /// </summary>
        /// <param name="fileFilter">file filter e.g. JSON Files (*.json)|*.json</param>
        /// <param name="defaultFileName">default file name </param>
        /// <param name="fileDlgTitle">the title for the dialog</param>
        /// <returns>file path </returns>
        public static string PromptForFilePath(string fileFilter, string defaultFileName, string fileDlgTitle)
        {
            Autodesk.AutoCAD.ApplicationServices.Document activeDocument = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

            int nFileDlg = Convert.ToInt32(Application.GetSystemVariable("FILEDIA"));

            if (nFileDlg == 1)  // GUI dlg            
            {
                using (System.Windows.Forms.SaveFileDialog cldg = new System.Windows.Forms.SaveFileDialog())
                {
                    cldg.Title = fileDlgTitle;
                    cldg.Filter = fileFilter;
                    cldg.FilterIndex = 1;
                    cldg.FileName = defaultFileName;
                    // For a default name such as "report.json", DefaultExt becomes ".json"; a name
                    // with no extension gives an empty string.
                    cldg.DefaultExt = Path.GetExtension(defaultFileName);

                    if (cldg.ShowDialog(new WindowWrapper(Application.MainWindow.Handle)) == System.Windows.Forms.DialogResult.OK)
                    {
                        return cldg.FileName;
                    }
                }
            }
            else
            {
                // The drawing path is read up front but is used only when the drawing has been
                // saved.
                string currentDrawingPath = activeDocument.Database.Filename;

                PromptSaveFileOptions saveOpt = new PromptSaveFileOptions("\n" + Resources.Report_FileName_Prompt);
                saveOpt.PreferCommandLine = true;
                saveOpt.DialogCaption = fileDlgTitle;
                saveOpt.Filter = fileFilter;
                saveOpt.InitialFileName = defaultFileName;

                if (activeDocument.IsSaved())
                {
                    saveOpt.InitialDirectory = Path.GetDirectoryName(currentDrawingPath);
                }

                Editor ed = activeDocument.Editor;
                PromptFileNameResult fileNameResult = ed.GetFileNameForSave(saveOpt);

                while (fileNameResult.Status == PromptStatus.OK)
                {
                    string outputFilePath = fileNameResult.StringResult.Trim();
                    // An empty entry after trimming prints no message and simply asks again.
                    if (!string.IsNullOrEmpty(outputFilePath))
                    {
                        string saveFolder = Path.GetDirectoryName(outputFilePath);
                        // A bare name such as "out.csv" has no folder part and is returned as
                        // typed. A path whose folder does not exist prints both error lines and
                        // asks again. Whether the file itself already exists is not checked here.
                        if (string.IsNullOrEmpty(saveFolder) || Directory.Exists(saveFolder))
                        {
                            return outputFilePath;
                        }
                        string errMsg = string.Format(CultureInfo.CurrentCulture,
                            Resources.Export_FilePathInvalid, saveFolder);
                        ed.WriteLineMessage(errMsg);
                        ed.WriteLineMessage(Resources.Export_VerifyFilePath);
                    }

                    fileNameResult = ed.GetFileNameForSave(saveOpt);
                }
            }

            // Reached when the dialog was not confirmed or the command-line prompt ended with a
            // status other than OK.
            return null;
        }
    }
}
