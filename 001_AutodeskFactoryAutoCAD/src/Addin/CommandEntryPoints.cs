/*
 * Registers the add-in's AutoCAD commands and the help-menu About item, and carries data from UI
 * code into queued commands. A caller stores an asset view model in FactoryCommandParameterPool
 * under a fixed key and then queues the command by name. When AutoCAD runs that command, the
 * command method reads the value back and removes it in a finally block, so each stored value
 * serves at most one run. The 3D move and rotate commands first check that the active document is
 * in the asset builder environment, select the imported model, and then queue the built-in
 * command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using static Autodesk.AutoCAD.Runtime.SystemObjects;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Ribbon;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Core.DataModel;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.Core;
using Autodesk.Factory.Core.AssetService.Browser.ViewModels;
using Autodesk.Factory.Core.DataModel;
using Autodesk.Factory.Core.Main;
using Autodesk.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.Factory.AutoCAD.Addin
{
    #region CommandLineEntry

    /// <summary>
    /// Each [CommandMethod] here is registered with AutoCAD under its group and global name; the
    /// commands marked NoUndoMarker add no undo mark of their own.
    /// </summary>
    public static class CommandEntryPoints
    {
        private const string FactoryGroupName = "FACT";

        private const string FDUAboutMenu_ID = "FDU_About";

        [CommandMethod(FactoryGroupName, "FACT_RestoreBrowser", CommandFlags.NoUndoMarker)]
        public static void RestoreBrowserCommand()
        { 
        }

        /// <summary>
        /// Returns true when the active document is in the asset builder environment; otherwise it
        /// prints a warning on the command line and returns false, so the caller stops before
        /// changing anything.
        /// </summary>
        private static bool IsExecuteCommandsInsideAB()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (!AssetBuilderUtil.IsInAssetBuilderEnvironment(doc))
            {
                doc.Editor.WriteMessage(Resources.WarningMsg_WhenExecuteABCommandOutOfAB);
                return false;
            }
            return true;
        }

        [CommandMethod("FACT", "FACT_Move3D", null, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.NoUndoMarker)]
        public static void FactMove3D()
        {
            if (!IsExecuteCommandsInsideAB())
                return;
            // The imported model is selected first, so the queued _3dmove, which runs after this
            // method returns, starts with that model as its selection; the leading underscore
            // requests the global, non-localized command name.
            AssetBuilderUtil.SelectImported3dModel();
            Application.DocumentManager.MdiActiveDocument.SendCommandToExecute("_3dmove", SendCommandOptions.ClearReplayOnActivatingDocument);
        }

        [CommandMethod("FACT", "FACT_Rotate3D", null, CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.NoUndoMarker)]
        public static void FactRotate3D()
        {
            if (!IsExecuteCommandsInsideAB())
                return;
            // Same sequence as FactMove3D, ending in the built-in 3D rotate.
            AssetBuilderUtil.SelectImported3dModel();
            Application.DocumentManager.MdiActiveDocument.SendCommandToExecute("_3drotate", SendCommandOptions.ClearReplayOnActivatingDocument);
        }

        [CommandMethod("FACT", "FACT_MoveAsset", null, CommandFlags.NoUndoMarker)]
        public static void FactShowMoveAssetDialog()
        {
            try
            {
                // Code that queues this command puts the value in the pool; the as cast yields
                // null when nothing is stored or the stored object is of another type, and that
                // null is passed on unchanged.
                AssetInfoViewModel.ExecuteMoveAssetCommand(FactoryCommandParameterPool.GetCommandParameter(FactoryCommandParameterPool.PARAMETER_COMMAND_MOVEASSET_ASSETINFO) as AssetInfoViewModel);
            }
            finally
            {
                // The entry is removed in finally, even when the command throws, so a later run
                // queued without setting a value cannot pick up a stale view model.
                FactoryCommandParameterPool.CleanCommandParameter(FactoryCommandParameterPool.PARAMETER_COMMAND_MOVEASSET_ASSETINFO);
            }
         }

        [CommandMethod("FACT", "FACT_CopyAsset", null, CommandFlags.NoUndoMarker)]
        public static void FactShowCopyAssetDialog()
        {
            try
            {
                AssetInfoViewModel.ExecuteCopyAssetCommand(FactoryCommandParameterPool.GetCommandParameter(FactoryCommandParameterPool.PARAMETER_COMMAND_COPYASSET_ASSETINFO) as AssetInfoViewModel);
            }
            finally
            {
                FactoryCommandParameterPool.CleanCommandParameter(FactoryCommandParameterPool.PARAMETER_COMMAND_COPYASSET_ASSETINFO);
            }
        }

        [CommandMethod("FACT_NotImplemented")]
        public static void FactNotImplemented()
        {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Resources.CommandNotImplemented);
        }

        [CommandMethod("FACT_StartUp")]
        public static void FactStartup()
        {
            RibbonUtil.InitializeRibbon();
            AddinDocumentManager.IsApplicationStartUp = true;
          
            FactoryHelp.UpdateFactoryHelpSource();//Update FactoryHelp source while Fapp starts up
        }

        [CommandMethod(FactoryGroupName, "FACT_POINTCLOUDRV", null, CommandFlags.NoHistory | CommandFlags.NoUndoMarker)]
        public static void FactPointCloudRVGroup()
        {}

        /// <summary>
        /// Called each time the help drop-down opens, so it has to tolerate repeats: the ID check
        /// below leaves the menu unchanged once the item is present, and only the first call adds
        /// it.
        /// </summary>
        public static void AddFactoryAboutMenu()
        {
            //Add the Factory Help about menu on the next version of help menu
            RibbonMenuButton menuButton = ComponentManager.HelpButton;

            //insert Factory Help About menu item into help menu
            if (IsMenuItemExist(menuButton, FDUAboutMenu_ID))
            {
                return;
            }

            // Clicking this item runs FactoryAboutMenuCommand.Execute through the WPF command
            // handler.
            RibbonMenuItem aboutMenuItem = new RibbonMenuItem
                                               {
                                                   Id = FDUAboutMenu_ID,
                                                   Text = Resources.FDU_About_Menu,
                                                   Name = Resources.FDU_About_Menu,
                                                   CommandHandler = new FactoryAboutMenuCommand(),
                                                   IsToolTipEnabled = false,
                                               };
            menuButton.Items.Add(aboutMenuItem);
        }

        /// <summary>
        /// Scans only the button's direct items and compares with current-culture case-insensitive
        /// rules, so "fdu_about" matches "FDU_About", while an item with a null Id never matches;
        /// throws ArgumentNullException for a null menu or a null or empty ID.
        /// </summary>
        public static bool IsMenuItemExist(RibbonMenuButton menuCtrl, string itemId)
        {
            if (menuCtrl == null)
            {
                throw new ArgumentNullException("menuCtrl");
            }
            if (string.IsNullOrEmpty(itemId))
            {
                throw new ArgumentNullException("itemId");
            }

            foreach (RibbonItem item in menuCtrl.Items)
            {
                if (itemId.Equals(item.Id, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
    #endregion

    /// <summary>
    /// Static key-value store that hands arguments to commands queued by name, since
    /// SendCommandToExecute takes only a command string. Values stay until CleanCommandParameter
    /// removes them, and a second Set with the same key overwrites the first.
    /// </summary>
    public class FactoryCommandParameterPool
    {
        public const string PARAMETER_COMMAND_MOVEASSET_ASSETINFO = "MoveAssetCommand_Para_AssetInfo";
        public const string PARAMETER_COMMAND_COPYASSET_ASSETINFO = "CopyAssetCommand_Para_AssetInfo";

        private static Dictionary<string, object> _commandParameterName2ValueDict = new Dictionary<string, object>();

        // some special commands require that prior to executing the command some parameters are being set in the pool first
        // so that these parameters can be retrieved by the command then
        public static void SetCommandParameter(string parameterName, object parameterValue)
        {
            // Recreates the dictionary if it has been set to null, so a Set always has somewhere
            // to store.
            if (_commandParameterName2ValueDict == null)
            {
                _commandParameterName2ValueDict = new Dictionary<string, object>();
            }

            _commandParameterName2ValueDict[parameterName] = parameterValue;
        }

        /// <summary>
        /// Returns null both for a missing key and for a key stored with a null value, and callers
        /// cannot tell these cases apart.
        /// </summary>
        public static object GetCommandParameter(string parameterName)
        {
            if (_commandParameterName2ValueDict == null)
            {
                return null;
            }

            if (!_commandParameterName2ValueDict.ContainsKey(parameterName))
            {
                return null;
            }

            return _commandParameterName2ValueDict[parameterName];
        }

        /// <summary>
        /// Removing an absent key does nothing, so the commands can call this unconditionally in
        /// their finally blocks.
        /// </summary>
        public static void CleanCommandParameter(string parameterName)
        {
            if (_commandParameterName2ValueDict == null)
            {
                return;
            }

            if (!_commandParameterName2ValueDict.ContainsKey(parameterName))
            {
                return;
            }

            _commandParameterName2ValueDict.Remove(parameterName);
        }
    }

    /// <summary>
    /// Adapts the About dialog to WPF's ICommand for the ribbon menu item.
    /// </summary>
    public class FactoryAboutMenuCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Add and remove discard their handlers, so CanExecuteChanged is never raised; this
        /// matches CanExecute, which always returns true.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public void Execute(object parameter)
        {
            // A fresh FactoryAboutCommand is created on each click.
            FactoryAboutCommand factoryAboutCommand = new FactoryAboutCommand();
            factoryAboutCommand.ACADEntryPoint();
        }
    }

}
