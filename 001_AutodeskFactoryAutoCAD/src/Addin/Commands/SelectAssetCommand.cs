/*
 * Widens a single selected asset instance to all asset instances in the active layout that share
 * its asset ID and recipe version, and optionally its key parameter values. The abstract base
 * holds the shared static routine, and the two commands below differ only in the flag they pass to
 * it. Each entry point calls Execute, which reaches OnExecute with the factory document, and
 * OnExecute hands that document's native document to the routine. The routine replaces the implied
 * selection with the matches, or returns without touching the selection when it is not exactly one
 * asset instance.
 */
using System;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
  abstract class SelectAssetCommand : FactoryAddinCommand
  {
    public SelectAssetCommand()
    {
      
    }
    
    /// <summary>
    /// Reads the implied selection, so it only acts on objects picked before the command starts.
    /// When bSameConfiguration is false, the selected instance passes its own asset ID and version
    /// test, so it stays in the new selection.
    /// </summary>
    protected static void SelectAllInstances(Document doc, bool bSameConfiguration)
    {
      PromptSelectionResult getSelection = doc.Editor.SelectImplied();
      if (getSelection.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
      {
        return;
      }
      //only work with a single selected asset
      ObjectId[] objIds = getSelection.Value.GetObjectIds();
      // Example: with two objects picked, Length is 2 and the method returns, leaving both still
      // selected.
      if (objIds == null || objIds.Length != 1)
      {
        return;
      }
      //only working on assets that already exist on the design
      if (!DwgAssetIdentifier.IsAssetInstance(objIds[0]))
      {
        return;
      }
      //-------------------------------------------------------------------------
      var layoutModel = FactoryHost.Host.FactoryDataModelHandler.GetFactoryModelFromCADLayout(objIds[0].Database, DomainType.Active).LayoutDomain as FactoryLayoutModel;
      // Finds the layout model entry whose native ObjectId is the picked entity; its recipe and
      // key parameters are the values every candidate is compared against.
      var factoryAssetInstModel = layoutModel.AssetInstanceList.FirstOrDefault(
                                  o => ((ObjectId)o.NativeObject).Equals(objIds[0]));

      var layoutModelAssetInstanceList = layoutModel.AssetInstanceList;
      var matchingInstancesList = bSameConfiguration 
        ? layoutModelAssetInstanceList.FindAll(
          o => ((o.Recipe.AssetID == factoryAssetInstModel.Recipe.AssetID) && 
            (o.Recipe.Version == factoryAssetInstModel.Recipe.Version) && 
            o.EqualKeyParameterList(factoryAssetInstModel)))
        : layoutModelAssetInstanceList.FindAll(
          o => ((o.Recipe.AssetID == factoryAssetInstModel.Recipe.AssetID) && 
            (o.Recipe.Version == factoryAssetInstModel.Recipe.Version)));

      // The new selection is set on the MdiActiveDocument's editor rather than through the doc
      // argument.
      Application.DocumentManager.MdiActiveDocument.Editor.SetImpliedSelection(matchingInstancesList.Select(
        o => ((ObjectId)o.NativeObject)).ToArray());
    }
  }

  /// <summary>
  /// command to select target asset instances of the same type
  /// </summary>
  internal class SelectSameAssetCommand : SelectAssetCommand
  {
    /// <summary>
    /// Command string for the SelectSameAssetCommand
    /// </summary>
    public const string COMMAND_STRING = "FACT_SelectSameAsset";

    public SelectSameAssetCommand()
    {
      CommandString = COMMAND_STRING;
    }

    [CommandMethod("FACT", COMMAND_STRING, CommandFlags.Modal | CommandFlags.Redraw | CommandFlags.NoUndoMarker)]
    public override void ACADEntryPoint()
    {
      Execute();
    }

    protected override void OnExecute(FactoryDocument doc)
    {
      // False matches asset ID and version only.
      SelectAllInstances(doc.NativeDocument, false);
    }

  } // class SelectSameAssetCommand

  /// <summary>
  /// command to select target asset instances of the same configuration
  /// </summary>
  internal class SelectSameConfigurationCommand : SelectAssetCommand
  {
    /// <summary>
    /// Command string for the SelectSameConfigurationCommand
    /// </summary>
    public const string COMMAND_STRING = "FACT_SelectSameConfiguration";

    public SelectSameConfigurationCommand()
    {
      CommandString = COMMAND_STRING;
    }

    protected override void OnExecute(FactoryDocument doc)
    {
      // True also requires equal key parameter lists.
      SelectAssetCommand.SelectAllInstances(doc.NativeDocument, true);
    }

    [CommandMethod("FACT", COMMAND_STRING, CommandFlags.Modal | CommandFlags.Redraw | CommandFlags.NoUndoMarker)]
    public override void ACADEntryPoint()
    {
      Execute();
    }

  } // class SelectSameConfigurationCommand

  
} // namespace Autodesk.Factory.AutoCAD.Addin.Commands
