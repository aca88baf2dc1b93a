/*
 * Provides static helpers for saving AutoCAD drawings and for keeping Factory layout data in step
 * with in-place reference editing. AssureSaveDocument asks the user whether to save, then saves
 * the drawing or runs a Save As loop. The in-place edit helpers share one document value under
 * CURRENT_REF_EDIT_NAME. SetEditXrefName must store it first, because GetRefEditDataBase uses it
 * to find the xref database in the host's xref graph. Long-transaction events, hooked in the
 * static constructor, keep a flag that tells whether the last block in-place edit was checked in
 * or aborted.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Windows;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.Core.Data;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.DataManagement;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.FactoryHost;
using Autodesk.Factory.FileManagementSystem.Common;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using Wf = System.Windows.Forms;

namespace Autodesk.Factory.AutoCAD.Addin.Utilities
{
    public class DocumentUtil
    {
        internal const string CURRENT_REF_EDIT_NAME = "FACT_CurrentRefEditName";
        /// <summary>
        /// Starts as true and changes only on BlockInPlaceEdit transactions: an abort sets it to
        /// false, and a check-in sets it back to true.
        /// </summary>
        static bool _isEditInPlaceSaved;
        /// <summary>
        /// Runs before the first use of any static member, so the long-transaction handlers are
        /// attached once for the whole process.
        /// </summary>
        static DocumentUtil()
        {
            _isEditInPlaceSaved = true;
            HookLongTransactionEvent();
        }
        /// <summary>
        /// Returns false when the user declines to save or cancels the save dialog, and true in
        /// every other case. If the drawing does not need saving but no Factory data file exists
        /// for its name, it is saved anyway. A drawing that needs saving, is not new and has no
        /// database changes is left unsaved, and the method still returns true.
        /// </summary>
        public static bool AssureSaveDocument(Autodesk.AutoCAD.ApplicationServices.Document document, string workflowName)
        {
            // If the document is a launched temporary document, check whether it needs saving. 
            if (document.NeedsSave())
            {
                // Do not save, skip 
                if (MessageBoxResult.No == FactoryCore.DialogService.ShowMessageBox(null, Resources.SaveDocument, workflowName, MessageBoxButton.YesNo, MessageBoxImage.Question))
                    return false;
                // It is a new launched document, let user save it. 
                if (document.IsNew())
                {
                    bool fileSaved = false;
                    // Repeats the dialog until a Save As succeeds, so a failed write lets the user
                    // pick another path instead of ending the workflow.
                    while (!fileSaved)
                    {
                        SaveFileDialog openDialog = new SaveFileDialog(
                            Resources.SaveFileDialog_Title, Resources.SaveFileDialog_Default_Name, "dwg",
                            Resources.SaveFileDialog_Dialog_Name, default(SaveFileDialog.SaveFileDialogFlags)
                            );
                        if (openDialog.ShowDialog() == Wf.DialogResult.OK)
                        {
                            try
                            {
                                ((AcadDocument)document.GetAcadDocument()).SaveAs(openDialog.Filename);
                            }
                            catch (COMException)
                            {
                                // A COM failure from SaveAs is reported, and the loop shows the
                                // dialog again.
                                ErrorReporter.ReportError(Resources.SaveFileDialog_Title, Resources.OpenInInventor_Save_Fail_Message);
                                fileSaved = false;
                                continue;
                            }

                            fileSaved = true;
                        }
                        else
                        {
                            // Cancelling the dialog stops the workflow the same way as answering
                            // No.
                            return false;
                        }
                    }
                } // Document is not new, then it may be opened from Factory or the current drawing, just save it. 
                else if (document.HasDatabaseChanges())
                {
                    ((AcadDocument)document.GetAcadDocument()).Save();
                }
            }
            else if (!File.Exists(FactoryFileManagementSystem.GetDataFilePath(document.Name)))
            {
                ((AcadDocument)document.GetAcadDocument()).Save();
            }

            return true;
        }
        #region Edit XRef in Place
        /// <summary>
        /// Records the active reference-edit name on the document so that GetRefEditDataBase can
        /// later find the matching xref. A null document is ignored.
        /// </summary>
        internal static void SetEditXrefName(Document doc)
        {
            if (doc == null)
                return;
            doc.SetValue(CURRENT_REF_EDIT_NAME, Autodesk.AutoCAD.Internal.Utils.GetRefEditName());
        }
        /// <summary>
        /// Saves the Factory model of the xref being edited, but only when that xref has a file on
        /// disk and already holds a models container. Any exception is swallowed.
        /// </summary>
        internal static void SaveEditXrefLayoutData(Document doc)
        {
            try
            {
                Database xrefDb = GetRefEditDataBase(doc);
                if (xrefDb == null)
                    return;

                string xrefFile = xrefDb.Filename;
                if (string.IsNullOrEmpty(xrefFile) || !File.Exists(xrefFile))
                    return;

                // Xrefs without a models container are not Factory layouts, so nothing is written
                // for them.
                if (!FactoryDWGModel.HasModelsContainer(xrefDb))
                    return;

                var dataModel = Host.FactoryDataModelHandler.GetFactoryModelFromCADLayout(xrefDb);
                DataManagementSystem.SaveFactoryModelForLayout(xrefFile, dataModel, xrefDb.GetUnitType());
            }
            catch { }
            finally
            {
                // Runs on every path, including the early returns, so the stored name always
                // follows the current reference-edit name once this method ends.
                doc.SetValue(CURRENT_REF_EDIT_NAME, Autodesk.AutoCAD.Internal.Utils.GetRefEditName());
            }
        }
        /// <summary>
        /// Turns the xref being edited into a Factory layout by creating a models container when it
        /// has none. Failures are swallowed.
        /// </summary>
        internal static void MakeEditXrefAsLayout(Document doc)
        {
            try
            {
                Database xrefDb = GetRefEditDataBase(doc);
                if (xrefDb == null)
                    return;
                // If this is layout, do nothing. 
                if (FactoryDWGModel.HasModelsContainer(xrefDb))
                    return;

                ModelsContainer.Create(xrefDb);
            }
            catch
            {
            }
        }
        /// <summary>
        /// The result depends only on whether AutoCAD currently reports a reference-edit name; an
        /// empty or null name counts as closed.
        /// </summary>
        internal static bool IsEditXrefEnvClosed(Document doc)
        {
            if (string.IsNullOrEmpty(Autodesk.AutoCAD.Internal.Utils.GetRefEditName()))
                return true;
            return false;
        }
        internal static bool IsEditInPlaceSaved {
            get { return _isEditInPlaceSaved; }
        }
        /// <summary>
        /// Looks up the stored name and scans every node of the host drawing's xref graph for an
        /// exact name match. It returns the first match's database, or null when there is no
        /// document, no stored name, no match, or the match has no loaded database.
        /// </summary>
        static Database GetRefEditDataBase(Document doc)
        {
            if (doc == null)
                return null;

            string editRefFile = doc.GetValue<string>(CURRENT_REF_EDIT_NAME);
            if (string.IsNullOrEmpty(editRefFile))
                return null;

            XrefGraph xrefGraph = doc.Database.GetHostDwgXrefGraph(false);
            for (int i = 0; i < xrefGraph.NumNodes; i++)
            {
                XrefGraphNode xrefNode = xrefGraph.GetXrefNode(i);
                if (xrefNode.Name != editRefFile)
                    continue;

                Database xrefDb = xrefNode.Database;
                if (xrefDb == null)
                    return null;

                return xrefDb;
            }

            return null;
        }

        /// <summary>
        /// Subscribes only once, through the static constructor; subscribing again would run each
        /// handler twice per event.
        /// </summary>
        static void HookLongTransactionEvent()
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.LongTransactionManager.CheckedIn += LongTransactionManager_CheckedIn;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.LongTransactionManager.Aborted += LongTransactionManager_Aborted;

        }
        static void UnHookLongTransactionEvent()
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.LongTransactionManager.CheckedIn -= LongTransactionManager_CheckedIn;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.LongTransactionManager.Aborted -= LongTransactionManager_Aborted;
        }
        // Forget the changes of EditInPlace
        static void LongTransactionManager_Aborted(object sender, LongTransactionEventArgs e)
        {
            // Transactions other than in-place block edits leave the flag unchanged.
            if (e.Transaction.Type == LongTransactionType.BlockInPlaceEdit)
                _isEditInPlaceSaved = false;
        }

        static void LongTransactionManager_CheckedIn(object sender, LongTransactionEventArgs e)
        {
            // A check-in restores the flag even after an earlier abort.
            if (e.Transaction.Type == LongTransactionType.BlockInPlaceEdit)
                _isEditInPlaceSaved = true;
        }
        #endregion
    }
}
