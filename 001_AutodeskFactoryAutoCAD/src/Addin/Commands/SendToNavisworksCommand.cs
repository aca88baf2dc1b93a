using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Properties;
using Autodesk.Factory.DataManagement;
using Autodesk.Factory.FactoryHost;
using Autodesk.Factory.FileManagementSystem.Common;
using Autodesk.Factory.Interop.ApplicationRemoting;
using System;
using System.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.DwgUtils;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{

  /// <summary>
  /// A command that sends the current drawing to Navisworks
  /// </summary>
  internal sealed class SendToNavisworksCommand : FactoryAddinCommand, IUICommand
  {

    #region Variables
    /// <summary>
    /// Command string for this command
    /// </summary>
    private const string COMMAND_STRING = "FACT_OpenInNavisworks";
    /// <summary>
    /// Created lazily by NWAutomation on first use and then reused by later runs of this command.
    /// </summary>
    private NavisworksAutomation m_NWAutomation;
    #endregion

    #region Constructor
    /// <summary>
    /// Default Constructor
    /// </summary>
    public SendToNavisworksCommand()
      : base(AddinCommandFlags.AutoCreateFactoryDocument)
    {
      CommandString = COMMAND_STRING;
    }
    #endregion

    #region Overriden Methods
    /// <summary>
    /// Entry point for ACAD commands.
    /// </summary>
    [CommandMethod("FACT", COMMAND_STRING, CommandFlags.Modal | CommandFlags.Session |
      CommandFlags.NoPaperSpace | CommandFlags.NoBlockEditor)]
    public override void ACADEntryPoint()
    {
      Execute();
    }

    /////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Determines whether the command can execute.  Should be overridden by command
    /// to enable/disable the associated command method.
    /// </summary>
    /// <returns>true if command can execute otherwise false.</returns>
    protected override bool OnCanExecute()
    {
      //----------------------------------------------------------------------------
      //----------------------------------------------------------------------------
      if (FactoryAddin.RibbonViewModel.NotInPlaceEditXRef &&
          FactoryAddin.RibbonViewModel.InModelSpace &&
          FactoryAddin.RibbonViewModel.IsNavisworksInstalled)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// The command specific implementation
    /// </summary>
    /// <param name="factoryDoc">IFactoryDocument to use for operation (may be null)</param>
    /// <remarks>This method will only be called once the document is not null.</remarks>
    protected override void OnExecute(FactoryDocument factoryDoc)
    {
      try
      {
        #region Parameter Checks

        if (factoryDoc == null)
        {
          throw new ArgumentNullException(nameof(factoryDoc));
        }

        #endregion
        //-------------------------------------------------------------------------
        var nwAutomation = NWAutomation;

        // Ends before any file preparation when the Navisworks precheck fails.
        if (!SyncNWUtility.PreCheckBeforeSync(nwAutomation))
        {
          return;
        }

        var doc = factoryDoc.NativeDocument;

        #region Pre sync prep

        var settings = new FileManageActionExecuteSettings
        {
          Interactable = true,
          DelayExecute = false
        };
        FactoryFileManagementSystem.PreWorkflowAction(settings);

        // The file must be made ready for Navisworks before the drawing is changed or saved; if it
        // is not, nothing is exploded or written.
        if (!DataManagementSystem.MakeFileReadyBeforeOpenInCadXCommand(doc.Name, FactoryFileManagementSystem.NWS_FILE_EXT))
        {
          return;
        }

        var db = doc.Database;

        #endregion

        using (doc.LockDocument("SendToNavisworksCommand"))
        {
          //-------------------------------------------------------------------------
          // See if Layout has not been exploded 
          //
          if (db.NeedsExploding() && FactoryCore.DialogService.ShowMessageBox(this, Resources.ExplodeLayout, Resource.SyncNavisworks,
            MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None) == MessageBoxResult.Yes)
          {
            // Explodes only when the layout needs it and the user answers Yes; on No the drawing
            // is saved and sent unexploded.
            db.BatchExplode();
          }

          //-------------------------------------------------------------------------
          // Ensure there is no schema issue that may arise from loading an incompletely 
          // exploded drawing. Schema must be updated to the current version.
          //
          FactoryHost.Host.FactoryDataModelHandler.EnsureLayoutDocumentFactoryDataModelSchemaIsUpToDate(db);

          //-------------------------------------------------------------------------
          // Convert newly added chain asset type to proxy so they will be properly opened on Navisworks side
          //
          ConvertAssetChainCommand.ConvertAssetChains(db);

          // save document using AutoCAD SaveAs
          if (!DocumentUtil.AssureSaveDocument(doc, Resource.SyncNavisworks))
          {
            // If the user cancels or the save fails, nothing is sent, because the sync reads the
            // saved file by doc.Name.
            return;
          }

          // Runs after the save so Navisworks opens the file with the exploded and converted
          // content.
          Autodesk.Factory.AutoCAD.Core.Utilities.SyncNWUtility.DoSyncToNavisworks(nwAutomation, doc.Name);
        }

      }
      catch (System.Exception e)
      {
        // Only InvalidOperationException and TimeoutException become a user error message; any
        // other exception is rethrown to the caller.
        if (e is InvalidOperationException || e is TimeoutException)
        {
          ErrorReporter.ReportError(Resource.SyncNavisworks, Resources.SyncNavisworksFailed);
        }
        else
        {
          throw;
        }
      }

    }

    #endregion

    #region Properties
    public NavisworksAutomation NWAutomation
    {
      get
      {
        if (m_NWAutomation == null)
        {
          m_NWAutomation = new NavisworksAutomation();
        }
        return m_NWAutomation;
      }
    }

    #endregion

  }
}
