using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

using Autodesk.Windows;

using Autodesk.Factory;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Settings;
using Autodesk.Factory.Core.AssetBrowser.ViewModels;
using Autodesk.Factory.Core.AssetBrowser.Views;
using Autodesk.Factory.Core.Data;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.Data.FactoryDataModel.Entities;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.DwgUtils;
using AcBr = Autodesk.AutoCAD.DatabaseServices.BlockReference;
using PromptSelectionResult = Autodesk.AutoCAD.EditorInput.PromptSelectionResult;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Autodesk.Factory.DataManagement;
using Autodesk.Factory.FileManagementSystem.Common;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.Core.Data.AssetService.Objects;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.AutoCAD.Addin.Objects;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
  /// <summary>
  /// A command to replace selected objects with an Asset
  /// </summary>
  internal sealed class ReplaceWithAssetCommand : FactoryAddinCommand
  {
    /// <summary>
    /// Command string for this command
    /// </summary>
    public const string COMMAND_STRING = "FACT_ReplaceWithAsset";
    /// <summary>
    /// Fields carry state from OnExecute into DoReplace, which the dialog invokes later through
    /// viewModel.DoAction; they are overwritten on each run.
    /// </summary>
    FactoryDocument factoryDocument = null;
    SelectAssetViewModel viewModel = null;
    List<ObjectId> objectIdList = null;
    
    /////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Default Constructor
    /// </summary>
    public ReplaceWithAssetCommand()
      : base(AddinCommandFlags.AutoCreateFactoryDocument)
    {
      //-------------------------------------------------------------------------
      //-------------------------------------------------------------------------
      CommandString = COMMAND_STRING;
    }

    /// <summary>
    /// Show the FACT_REPLACEASSET help
    /// </summary>
    void OnReplaceWithAssetHelp()
    {
      FactoryHelp.ShowHelp("FACT_REPLACEASSET");
    }

    /////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Entry point for ACAD commands.
    /// </summary>
    [CommandMethod("FACT", COMMAND_STRING, CommandFlags.Modal | CommandFlags.Redraw | CommandFlags.NoPaperSpace | CommandFlags.NoBlockEditor)]
    public override void ACADEntryPoint()
    {
      //-------------------------------------------------------------------------
      //-------------------------------------------------------------------------
      Execute();
      
    } // ACADEntryPoint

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
          FactoryAddin.RibbonViewModel.InModelSpace)
      {
        return true;
      }

      return false;
    }

    /////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// The command specific implementation
    /// </summary>
    /// <param name="mdiActiveDocument">the active factory document (and also the native document casted to factory document).</param>
    protected override void OnExecute(FactoryDocument mdiActiveDocument)
    {
      //----------------------------------------------------------------------------
      //----------------------------------------------------------------------------
      using (var nofilter = new GlobalAssetFilterOverrider(AssetDataService.AssetFilter & ~AssetDataFilter.DesignAssist))
      {
        //----------------------------------------------------------------------------
        // Section to replace the Asset on each selected object
        //----------------------------------------------------------------------------
        factoryDocument = mdiActiveDocument;

        // The dialog is shown only when the implied selection holds at least one block reference;
        // with nothing preselected the command ends silently.
        if (CreateObjectList(mdiActiveDocument.NativeDocument) == true)
        {
          //----------------------------------------------------------------------------
          viewModel = new SelectAssetViewModel();

          // DoReplace runs from the dialog's action, so it works on the objectIdList captured
          // before the dialog opened, not on a fresh selection.
          viewModel.DoAction = (Family family) => { DoReplace(family); };
          viewModel.IsAutoCAD = true;
          // Copying parameter values is offered only if at least one selected object is already an
          // asset instance, since plain blocks have no key parameters to copy.
          viewModel.IsCopyParameterValuesSupported = objectIdList.Any(objectId =>
            { return DwgAssetIdentifier.IsAssetInstance(objectId); });
          // The checkbox starts from the saved setting; DoReplace writes it back only when the
          // user changed it.
          viewModel.CopyParameterValues = ReplaceWithAssetSettings.CurrentSettings.CopyAssetInstanceParameterValues;

          viewModel.DoHelp = new Action(OnReplaceWithAssetHelp);
          
          SelectAssetDialog dialog = new SelectAssetDialog()
          {
            Title = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.ReplaceWithAsset_Title,
            ViewModel = viewModel
          };
          
          Application.ShowModalWindow(dialog);
        }
        //----------------------------------------------------------------------------
      }
      //----------------------------------------------------------------------------
    }

    // Collects the block references of the implied selection in the specified doc
    bool CreateObjectList(Document document)
    {
      //------------------------------------------------------------------
      //------------------------------------------------------------------
      PromptSelectionResult retVal = document.Editor.SelectImplied();
      // A cancelled or empty pick set yields false so no dialog appears.
      if ((retVal == null) || (retVal.Status != PromptStatus.OK) || retVal.Value.Count == 0)
      {
        // Nothing to replace so we are done
        return false;
      }

      // Only block references are kept; lines, polylines and other entities in the pick set are
      // dropped without notice.
      objectIdList = new List<ObjectId>(); // List to hold BlockReferences only
      for (int index = 0; index < retVal.Value.Count; index++)
      {
        ObjectId objectId = retVal.Value[index].ObjectId;
        // The class is compared exactly, so types derived from BlockReference are not included.
        if (objectId.ObjectClass == RXClass.GetClass(typeof(AcBr)))
        {
          objectIdList.Add(objectId);
        } // if BlockReference
      } // for i

      // Returns false when the selection held no block reference at all, even if it held other
      // entities.
      return objectIdList.Any();
    }

    /// <summary>
    /// Called from the dialog with the chosen family; each kept object is replaced either as an
    /// asset or as a plain block.
    /// </summary>
    void DoReplace(Family family)
    {
      //----------------------------------------------------------------------------
      //----------------------------------------------------------------------------
      if (objectIdList == null || !objectIdList.Any())
      {
        return;
      }
      //----------------------------------------------------------------------------  
      // lock document so it is not changed from UI thread while we work on it
      using (Application.DocumentManager.MdiActiveDocument.LockDocument("ReplaceWithAsset"))
      {
        //----------------------------------------------------------------------------
        // Download the specific Family if it is a server (not a local file or a cloud based file)
        //----------------------------------------------------------------------------
        if (family is ServerFamily svrFamily
          && svrFamily.LiveState != LiveState.LocalDownloaded
          && svrFamily.LiveState != LiveState.CloudFileDownloaded)
        {
          // The wait makes the download synchronous, so the family content exists before any
          // instance is replaced; a family already downloaded locally or from the cloud skips
          // this.
          svrFamily.DownloadAsync();
          svrFamily.WaitDownloadAsyncComplete();
        } // if this family is a ServerFamily
        //----------------------------------------------------------------------------  
        // unlock the layers, if needed and open to 
        // ensure we can get write access to all objects
        //
        using (new UnlockDatabaseLayersUtility(Application.DocumentManager.MdiActiveDocument.Database))
        {
          // Each object is handled in its own transaction inside the helpers, so a failure part
          // way leaves earlier replacements committed.
          foreach (var objectId in objectIdList)
          {
            // Existing assets keep their entity id and may copy key parameters; plain blocks
            // become new assets with an empty id.
            if (DwgAssetIdentifier.IsAssetInstance(objectId))
            {
              ReplaceAssetWithAsset(objectId, family, viewModel.CopyParameterValues);
            }
            else
            {
              ReplaceBlockWithAsset(objectId, family);
            } // if AssetInstance

            // Refresh the property display of the replaced object in CAD
            ((AutoCADFactoryDataModelUtility)FactoryHost.Host.FactoryDataModelHandler).UpdatePropertyDisplayInCAD(objectId);
          } // for objectId
        }
        //----------------------------------------------------------------------------  
        // Save any changes to the viewModel copy Parameter Values option
        //
        if (ReplaceWithAssetSettings.CurrentSettings.CopyAssetInstanceParameterValues != viewModel.CopyParameterValues)
        {
          // Persisted only on change, so an unchanged option causes no settings write.
          ReplaceWithAssetSettings.CurrentSettings.CopyAssetInstanceParameterValues = viewModel.CopyParameterValues;
          ReplaceWithAssetSettings.UpdateCurrentSettings();
        }
        //----------------------------------------------------------------------------  
        // Ensure selection remains after the replace 
        //
        factoryDocument.AssetInstanceSelection.ClearSelection(true);
        // The same ObjectIds are reselected because replacement keeps each reference's id; the
        // asset selection is cleared first so it rebuilds from this pick set.
        factoryDocument.NativeDocument.Editor.SetImpliedSelection(objectIdList.ToArray());
        factoryDocument.NativeDocument.Editor.UpdateScreen();
        //----------------------------------------------------------------------------  
      } // using DocumentLock
      //----------------------------------------------------------------------------
    }

    /// <summary>
    /// Replaces one asset instance in place, keeping its entity id and custom properties.
    /// </summary>
    void ReplaceAssetWithAsset(ObjectId assetId, Family family, bool copyParameterValues)
    {
      //----------------------------------------------------------------------------
      //----------------------------------------------------------------------------
      IEnumerable<FactoryAssetInstanceModel> assetInstances = (FactoryHost.Host.FactoryDataModelHandler.GetFactoryModelFromCADLayout(
        assetId.Database, DomainType.Active).LayoutDomain as FactoryLayoutModel).AssetInstanceList.Where(x => (ObjectId)x.NativeObject == assetId);

      // An ObjectId with no matching instance in the active layout model is skipped without
      // change.
      if (assetInstances.Count() == 0)
      {
        return;
      }

      // get the only element from the collection
      FactoryAssetInstanceModel instToReplace = assetInstances.ToList()[0];

      // With copyParameterValues false, null is passed so the new family's defaults are used.
      Dictionary<string, string> ParamList = ParameterDictionary(family, copyParameterValues ? instToReplace : null);
      //----------------------------------------------------------------------------  
      using (Transaction trans = assetId.Database.TransactionManager.StartTransaction())
      {
        //----------------------------------------------------------------------------
        // Erase any attributes that are not customer properties, the remaining attributes may be replaced in ReplaceAssetInstance
        //
        BlockReference ent = (BlockReference)trans.GetObject(assetId, OpenMode.ForRead);
        // Width annotation attributes are kept so their extent stays; every other attribute is
        // erased and rebuilt by ReplaceAssetInstance.
        if (ent.AttributeCollection.Count > 0)
        {
          ent.UpgradeOpen();
          foreach (ObjectId objectId in ent.AttributeCollection)
          {
            // Attributes already erased are skipped; opening an erased object for write would
            // fail.
            if (!objectId.IsErased)
            {
              AttributeReference attrRef = (AttributeReference)trans.GetObject(objectId, OpenMode.ForWrite);

              //erase if they are not annotation types
              //there is different logic to handle the attribute type annotation based on the type of replace we are doing
              //For replace, if there is an annotation width then we keep the extent parameter and only update the text length
              EAnnotationType type = AnnotationUtils.GetAnnotationAttributeType(attrRef);
              if (type != EAnnotationType.ANNOTATION_WIDTH && type != EAnnotationType.ANNOTATION_ASSET_WIDTH)
              {
                attrRef.Erase();
              }
            }           
          }
          // Back to read mode before ReplaceAssetInstance opens the same reference in this
          // transaction.
          ent.DowngradeOpen();
        }
        //----------------------------------------------------------------------------  
        // the ReplaceAssetInstance will restore the attributes and copy custom properties from the existing extension
        //
        AssetUtils.ReplaceAssetInstance(assetId, trans, family.Id.ToString(), family.Name, instToReplace.EntityId, ParamList, true);
        //----------------------------------------------------------------------------

        trans.Commit();
      }
      //------------------------------------------------------------------------------
    }

    /// <summary>
    /// Turns a plain block reference into an asset instance; its attribute values are carried over
    /// as custom properties.
    /// </summary>
    void ReplaceBlockWithAsset(ObjectId blockRefId, Family family)
    {
      //----------------------------------------------------------------------------
      //----------------------------------------------------------------------------
      Dictionary<string, string> parametersList = ParameterDictionary(family);
      //----------------------------------------------------------------------------  
      using (Transaction trans = blockRefId.Database.TransactionManager.StartTransaction())
      {
        //----------------------------------------------------------------------------
        // Collect any custom properties attached to the existing BlockReference
        //
        IEnumerable<CustomProperty> customProperties = AssetUtils.GetCustomPropertiesFromBlockReference(blockRefId,
          Autodesk.Factory.AutoCAD.Addin.Properties.Resources.AssetInstancePropertyCategory_Attribute, true);
        //----------------------------------------------------------------------------  
        // the ReplaceBlockInstance will restore the attributes
        //
        AssetUtils.ReplaceBlockInstance(blockRefId, trans, family.Id.ToString(), family.Name,
          Guid.Empty.ToString(), parametersList, true);
        //----------------------------------------------------------------------------
        // The BlockReference has now been replaced with an AssetInstance so restore those properties
        //
        foreach (CustomProperty customProperty in customProperties)
        {
          // Properties are added after ReplaceBlockInstance because before it the reference is not
          // an asset instance to attach them to.
          FactoryHost.Host.FactoryDataModelHandler.AddAssetInstanceProperty(blockRefId, 
            "Custom", customProperty.ConvertToProperty());
        }
        //----------------------------------------------------------------------------  
        // Attribute values must be refreshed
        //
        BlockReference blockRef = (BlockReference)trans.GetObject(blockRefId, OpenMode.ForWrite);
        // The definition is read after the replace, so attribute references are built from the new
        // family's block, not the old one.
        BlockTableRecord btr = (BlockTableRecord)trans.GetObject(blockRef.BlockTableRecord, OpenMode.ForRead);
        AssetUtils.AddAttributeReference(blockRefId.Database, trans, blockRef, btr, true);
        //---------------------------------------------------------------------------- 

        trans.Commit();
      }
      //------------------------------------------------------------------------------
    }

    /// <summary>
    /// Builds the key-parameter name to value map passed to the replace helpers. A value comes from
    /// the family default, then from the first variant, then from the existing instance; each later
    /// source wins when it has the key.
    /// </summary>
    Dictionary<string, string> ParameterDictionary(Family family, FactoryAssetInstanceModel instanceToCopyParametersFrom = null)
    {
      //------------------------------------------------------------------------------
      // Parse the FamilyParameters into a dictionary, use first value if not an AssetInstance
      //
      Dictionary<string, string> ParamList = new Dictionary<string, string>();
      //------------------------------------------------------------------------------
      foreach (InventorParameter keyParameter in family.FamilyParameters)
      {
        // Only key parameters go in; other family parameters are left out of the replace.
        if (keyParameter.IsKey)
        {
          string KeyName = keyParameter.ParameterName;
          string KeyValue = keyParameter.ParameterValue;
          //------------------------------------------------------------------------------
          if (family.HasVariants)
          {
            // Only the first variant is consulted, so a family with several variants always starts
            // from variant 0.
            var foundPair = family.Variants[0].Parameters.FirstOrDefault(p => p.Key == KeyName);
            // if key found, refresh key
            if (foundPair.Value != null)
            {
              KeyValue = foundPair.Value.Value;
            }
          }
          //------------------------------------------------------------------------------
          // Copy Values from Existing Instance, if requested
          //
          if (instanceToCopyParametersFrom != null)
          {
            // Names are matched ignoring case, for example "Width" matches "WIDTH"; an instance
            // missing the key keeps the value found so far.
            AssetKeyParameter foundAssetKeyValue = instanceToCopyParametersFrom.KeyParameterList.FirstOrDefault(kp => 
              { return string.Compare(kp.Name, keyParameter.ParameterName, true) == 0; });
            if (foundAssetKeyValue != null)
            {
              KeyValue = foundAssetKeyValue.Value;
            }
          }
          //------------------------------------------------------------------------------
          // save pair
          ParamList.Add(KeyName, KeyValue);
          //------------------------------------------------------------------------------
        }
      }
      //------------------------------------------------------------------------------

      return ParamList;
    }


  } // class ReplaceWithAssetCommand

} // namespace Autodesk.Factory.AutoCAD.Addin.Commands
