using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Common.Dwg.Extensions;
using Autodesk.Factory.Core.Misc;
using System.Diagnostics;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// Operators for AutoCAD asset.
    /// </summary>
    public class AutoCADAssetOperator : FactoryApiCurrency.AssetLibrary.IAssetOperator
    {
        /// <summary>
        /// Update the OLE Links in an asset using Inventor.
        /// </summary>
        /// <param name="componentFilePath">The path of the asset file to be updated.</param>
        /// <param name="oldAssetName">The old name corresponding to the component.</param>
        /// <returns>true if tweaking was successful; otherwise false.</returns>
        public bool UpdateAssetOLELinks(string componentFilePath, string oldAssetName)
        {
            // Exit code 5 from the update tool is the only value treated as success.
            int exitCode = 0;
            using (Process p = new Process())
            {
                p.StartInfo.FileName = InventorServerUtil.InvAssetUpdateExecutable;
                p.StartInfo.WorkingDirectory = Path.GetDirectoryName(InventorServerUtil.InvAssetUpdateExecutable);

                // Make sure the Inventor Server path is added to the application's process
                string inventorServerBinPath = Path.Combine(InventorServerUtil.SharedUtilitiesLocation, "Inventor Server\\bin");
                // The tool needs Inventor Server binaries; prepending their folder makes them
                // found first.
                string pathVariable = p.StartInfo.EnvironmentVariables["PATH"];
                // Skipped when already at the front so repeated runs do not keep growing PATH.
                if (!pathVariable.StartsWith(inventorServerBinPath, StringComparison.OrdinalIgnoreCase))
                {
                    pathVariable = inventorServerBinPath + ";" + pathVariable;
                    p.StartInfo.EnvironmentVariables["PATH"] = pathVariable;
                }

                // Both arguments are quoted so paths and names with spaces stay one argument each.
                string processArgs = string.Format(CultureInfo.CurrentCulture,
                    "\"{0}\" \"{1}\"",
                    componentFilePath, oldAssetName);

                p.StartInfo.Arguments = processArgs;

                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                // Error output is drained asynchronously so a full stderr pipe cannot block the
                // child.
                p.ErrorDataReceived += (sendingProcess, errLine) =>
                {
                };

                p.Start();
                p.BeginErrorReadLine();
                p.BeginOutputReadLine();
                p.WaitForExit();

                exitCode = p.ExitCode;
            }

            return (exitCode == 5);
        }

        /// <summary>
        /// Renames the block definitions in the drawing file to the provided names.
        /// </summary>
        /// <param name="dwgFilePath">The drawing file path.</param>
        /// <param name="newFamilyId">The guid of new family object (Should not be used in AutoCAD)</param>
        /// <param name="oldBlockNamesToNewBlockNames">The old block names to new block names mapping dictionary.</param>
        public void RenameBlocks(string dwgFilePath, string newFamilyId, IDictionary<string, string> oldBlockNamesToNewBlockNames)
        {
            if (!File.Exists(dwgFilePath))
            {
                return;
            }

            string dwgFileName = Path.GetFileNameWithoutExtension(dwgFilePath);
            // Saved to a sibling file first, e.g. "pump.dwg" goes to "pump_new.dwg", since the
            // open database still holds the original.
            string filename = Path.Combine(Path.GetDirectoryName(dwgFilePath), dwgFileName + "_new" + Path.GetExtension(dwgFilePath));
            using (Database db = new Database(false, true))
            {
                // NoShare keeps others from changing the file during the rename.
                db.ReadDwgFile(dwgFilePath, FileOpenMode.OpenForReadAndWriteNoShare, true, null);

                if (oldBlockNamesToNewBlockNames == null)
                {
                    ObjectId blockId = db.GetFactoryBlockId();
                    if (blockId.IsNull)
                    {
                        // No Factory block means nothing to rename and no file is written.
                        return;
                    }
                    using (Transaction transaction = db.TransactionManager.StartTransaction())
                    {
                        var blockRecord = (BlockTableRecord)transaction.GetObject(blockId, OpenMode.ForWrite);
                        string newBlockRecordName = dwgFileName + "_" + newFamilyId;
                        blockRecord.Name = newBlockRecordName;
                        transaction.Commit();
                    }
                }
                else
                {
                    using (Transaction transaction = db.TransactionManager.StartTransaction())
                    {
                        var blockTable = (BlockTable)db.TransactionManager.GetObject(db.BlockTableId, OpenMode.ForWrite);
                        foreach (KeyValuePair<string, string> oldBlockNamesToNewBlockNamesEntry in oldBlockNamesToNewBlockNames)
                        {
                            // Names absent from the drawing are skipped; present ones are renamed
                            // in dictionary order.
                            if (blockTable.Has(oldBlockNamesToNewBlockNamesEntry.Key))
                            {
                                var record = (BlockTableRecord)transaction.GetObject(
                                    blockTable[oldBlockNamesToNewBlockNamesEntry.Key], OpenMode.ForWrite);

                                record.Name = oldBlockNamesToNewBlockNamesEntry.Value;
                            }
                        }
                        transaction.Commit();
                    }
                }

                // save to temp file
                db.SaveAs(filename, DwgVersion.AC1032);
            }

            // copy temp file to original file
            File.Delete(dwgFilePath);
            File.Move(filename, dwgFilePath);
        }

        /// <summary>
        /// Gets the connector class of an asset using Inventor API.
        /// </summary>
        /// <param name="componentFilePath">The file path to query.</param>
        /// <returns>The connector class; string.Empty if the assets doesn't have a connector class.</returns>
        public string GetConnectorClass(string componentFilePath)
        {
            string connectorClass = string.Empty;
            using (Process p = new Process())
            {
                p.StartInfo.FileName = InventorServerUtil.InvAssetUpdateExecutable;
                p.StartInfo.WorkingDirectory = Path.GetDirectoryName(InventorServerUtil.InvAssetUpdateExecutable);

                // Make sure the Inventor Server path is added to the application's process
                string inventorServerBinPath = Path.Combine(InventorServerUtil.SharedUtilitiesLocation, "Inventor Server\\bin");
                string pathVariable = p.StartInfo.EnvironmentVariables["PATH"];
                if (!pathVariable.StartsWith(inventorServerBinPath, StringComparison.OrdinalIgnoreCase))
                {
                    pathVariable = inventorServerBinPath + ";" + pathVariable;
                    p.StartInfo.EnvironmentVariables["PATH"] = pathVariable;
                }

                // The single quoted argument selects the query mode of the same tool.
                string processArgs = string.Format(CultureInfo.CurrentCulture,
                    "\"{0}\"",
                    componentFilePath);

                p.StartInfo.Arguments = processArgs;

                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                // Output is read as UTF-8 so non-ASCII class names survive.
                p.StartInfo.StandardOutputEncoding = Encoding.UTF8;
                p.ErrorDataReceived += (sendingProcess, errLine) =>
                {
                };

                p.Start();
                p.BeginErrorReadLine();

                // Only the first output line is used; a line starting with "Null" means no
                // connector class.
                string processOutput = p.StandardOutput.ReadLine();
                if (processOutput != null && !processOutput.StartsWith("Null"))
                {
                    connectorClass = processOutput;
                }

                // The rest of the output is read before waiting, so the child cannot block on a
                // full stdout pipe.
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                _ = p.ExitCode;
            }

            string connectorClassFilePath = string.Empty;
            // An empty class gives an empty path, not a lookup.
            if (!string.IsNullOrEmpty(connectorClass))
            {
                connectorClassFilePath = AssetDataService.GetConnectorClassFilePath(connectorClass);
            }

            return connectorClassFilePath;
        }
    }
}
