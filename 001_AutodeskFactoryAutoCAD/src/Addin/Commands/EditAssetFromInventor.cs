/*
 * Opens an asset edit session requested through the drawing. It reads an asset folder stored as
 * xdata on the FACT_ASSETEDIT_DIC entry of the named objects dictionary, erases that entry so the
 * request is used once, and then starts AssetEditUtil.EditAsset for the folder from a background
 * task. Missing xdata or a folder that does not exist ends the command with nothing changed.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Misc;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// This is a hidden, special case command that Inventor uses to have the AutoCAD Add-In to open an 'Asset Editor' session.
    /// </summary>
    internal sealed class EditAssetFromInventor : FactoryAddinCommand
    {
        public const string COMMAND_STRING = "FACT_EditAssetFromInventor";

        public EditAssetFromInventor()
            : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            CommandString = COMMAND_STRING;
        }

        [CommandMethod("FACT", "FACT_EditAssetFromInventor", CommandFlags.UsePickSet)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        protected override void OnExecute(FactoryDocument doc)
        {
            Database db = doc.NativeDocument.Database;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                DBDictionary dict = ((DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead)).GetOrCreateEntry<DBDictionary>("FACT_ASSETEDIT_DIC", OpenMode.ForRead, trans);
                // Returning inside the using block disposes the transaction without a commit, so
                // nothing is written.
                if (dict == null || dict.XData == null)
                {
                    return;
                }

                // pull folder path from xdata
                string assetFolder = null;
                ResultBuffer rb = dict.XData;
                if (rb != null)
                {
                    TypedValue[] kvArr = rb.AsArray();
                    // the format of the array should be 'key-val-key-val' with the two values we're seeking first in the array. We'll assume that it is ordered.
                    object lastVal = null;

                    // Reads the xdata in key/value pairs: an ASCII-string entry is taken as the
                    // folder when the entry just before it holds "FACT_ASSET_FOLDER". A key entry
                    // with that text followed by a string entry holding a path yields that path,
                    // and the first match wins.
                    foreach (var kv in kvArr)
                    {
                        if (kv.TypeCode == (int)DxfCode.ExtendedDataAsciiString && lastVal != null)
                        {
                            if (((TypedValue)lastVal).Value.Equals("FACT_ASSET_FOLDER"))
                            {
                                assetFolder = (string)kv.Value;
                                break;
                            }
                        }
                        lastVal = kv;
                    }
                }

                // check if folder exists
                if (assetFolder == null || !Directory.Exists(assetFolder))
                {
                    return;
                }

                // Erasing and committing before the edit starts means that a rerun of the command
                // finds no xdata and returns early.
                dict.UpgradeOpen();
                dict.Erase();

                trans.Commit();

                // The edit is started from a task, so the command returns without waiting for it.
                Task.Factory.StartNew(() =>
                {
                    RunInUiThread.WrapperInvoke(new Action(() => AssetEditUtil.EditAsset(assetFolder, false)));
                });
            }
        }
    }
}
