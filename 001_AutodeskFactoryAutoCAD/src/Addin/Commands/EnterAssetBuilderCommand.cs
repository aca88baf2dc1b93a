/*
 * Opens a block definition in the block editor as an Asset Builder session. If a session is
 * already active, its annotation scale is kept and FACT_FinishAssetBuilder ends it. The block is
 * chosen from a publishable block reference in the pick set, or in edit mode from the first named
 * block in the drawing, or else from the block browser. A new context is filled with the block's
 * id, name, dictionary and scale. The finish command later reads NeedCloseDocument and the two
 * version fields set here.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using Autodesk.Factory.AutoCAD.Addin.Ribbon;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.Linq;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.Core.Misc;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.AutoCAD.Runtime;

[assembly: CommandClass(typeof(Autodesk.Factory.AutoCAD.Addin.Commands.EnterAssetBuilderCommand))]

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
	/// <summary>
	/// Command to enter Asset Builder environment.
	/// usage: enter the command and select the block to be published, after entering AB.
	/// </summary>
	internal class EnterAssetBuilderCommand : FactoryAddinCommand, IUICommand
	{
		private const string COMMAND_STRING = "FACT_EnterAssetBuilder";

		public EnterAssetBuilderCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
		{
			CommandString = COMMAND_STRING;
		}

		[CommandMethod("FACT", COMMAND_STRING, null, CommandFlags.UsePickSet)]
		public override void ACADEntryPoint()
		{
			this.Execute();
		}

		protected override void OnExecute(FactoryDocument doc)
		{
			Editor ed = doc.NativeDocument.Editor;

			AnnotationScale anno = null;

			// Scale comes from the current session when the tab is shown, and otherwise from the
			// database's current annotation scale.
			if (AssetBuilderRule.ShowAssetBuilderTab)
			{
				anno = doc.AssetBuilderContext.AnnoScale;
				ed.Command("_FACT_FinishAssetBuilder");
			}
			else
			{
				anno = doc.NativeDatabase.Cannoscale;
			}
			// Set to true when the pick set holds a single block reference whose definition cannot
			// be published.
			bool bUnqualifiedBlockSelectedinGraphics;

			BlockTableRecord btr = GetSelectedBlockDefinition(doc.NativeDocument, out bUnqualifiedBlockSelectedinGraphics);
			if (IsEditAsset && btr == null)
			{
				btr = GetEditBlockDefinition(doc.NativeDocument);
			}

			BlockBrowserPalette blockBrowser = PaletteContainer.GetPaletteSet<BlockBrowserPalette>();
			// Visibility is changed only when the browser is not already showing. Edit mode hides
			// it instead of showing it.
			if (blockBrowser.PaletteSet == null || !blockBrowser.PaletteSet.Visible)
			{
				if (!IsEditAsset)
					blockBrowser.Show(doc.NativeDocument);
				else
					blockBrowser.Hide(temporary: false);
			}
			ObjectId id = ObjectId.Null;
			ObjectId dictId = ObjectId.Null;
			string sBlockName = string.Empty;

			if (btr != null)
			{
				id = btr.Id;
				using (Transaction trans = doc.NativeDatabase.TransactionManager.StartTransaction())
				{
					var openBtr = (BlockTableRecord)trans.GetObject(id, OpenMode.ForRead);
					sBlockName = openBtr.Name;
					dictId = openBtr.ExtensionDictionary;
					trans.Commit();
				}
				blockBrowser.SetSelectedBlock(id);
			}
			else
			{
				//if entering ab by single mode(only asset,no model), we will select the assetID of current dwg
				if (doc.AssetBuilderContext != null)
				{
					// Coming back from the block editor, the stored block is selected again. The
					// flag is cleared so this happens only once.
					if (doc.AssetBuilderContext.EnterBlockEditorThroughAssetBuilder)
					{
						if (!doc.AssetBuilderContext.SelectedBlockID.IsNull)
						{
							blockBrowser.SetSelectedBlock(doc.AssetBuilderContext.SelectedBlockID);
							doc.AssetBuilderContext.EnterBlockEditorThroughAssetBuilder = false;
						}
					}
				}
				var selectedBlock = blockBrowser.SelectedBlock();
				if (selectedBlock == null)
				{
					// Nothing is chosen in the browser, so a warning is shown and no session
					// starts.
					blockBrowser.SetPreviewTypeWarning();
					return;
				}

				id = selectedBlock.BlockDefId;
				sBlockName = selectedBlock.BlockName;
				dictId = selectedBlock.DictionaryId;
			}

			// The active marker moves from the previous block to the one now selected.
			if (blockBrowser.ActiveBlock != null)
			{
				blockBrowser.ActiveBlock.IsActive = false;
			}
			blockBrowser.ActiveBlock = blockBrowser.SelectedBlock();
			if (blockBrowser.ActiveBlock != null)
			{
				blockBrowser.ActiveBlock.IsActive = true;
			}

			// This stop comes after the browser has been updated, so the browser state changes
			// even when no session starts.
			if (id.IsNull || string.IsNullOrEmpty(sBlockName))
				return;

			//for case a anonymous block was selected, bedit block contains the block
			if (bUnqualifiedBlockSelectedinGraphics)
			{
				ed.Command("_.BEDIT", sBlockName);
			}

			//switch to block editor after user selected the block in BB
			ed.Command("_.BEDIT", sBlockName);

			ed.Command("_.BAUTHORPALETTECLOSE");
			string lastSavedVersion = null;
			// Despite its name, this is true when a context existed before NewAssetBuilderContext
			// runs. Only then is its saved version captured.
			bool bIsContextNull = doc.AssetBuilderContext != null;

			if (bIsContextNull)
			{
				lastSavedVersion = doc.AssetBuilderContext.CurrentSavedVersion;
			}

			doc.NewAssetBuilderContext();
			doc.AssetBuilderContext.InEditMode = this.IsEditAsset;
			// The finish command closes and discards the document, and compares versions, only
			// when this is true, which here means edit mode.
			doc.AssetBuilderContext.NeedCloseDocument = this.IsEditAsset;

			doc.AssetBuilderContext.SelectedBlockID = id;
			doc.AssetBuilderContext.SelectedBlockName = sBlockName;
			doc.AssetBuilderContext.SelectedBlockDictionaryID = dictId;
			doc.AssetBuilderContext.ReadAssociate3DModelInformation = AssetBuilderUtil.ReadAssociate3DModelInformation;
			if (anno != null)
			{
				doc.AssetBuilderContext.AnnoScale = anno;
			}

			AssetBuilderEnvironmentHelper.HideBlockEditorEnvironmentAsNeeded();
			AssetBuilderUtil.ReadAssociate3DModelInformation(doc, false);

			//If we can find model by model path, we should try load the 3d model
			if (!string.IsNullOrEmpty(doc.AssetBuilderContext.Associated3DModelPath) && !string.IsNullOrEmpty(doc.AssetBuilderContext.TranslatedDWGPathForAssociate3D))
			{
				ed.Command("_FACT_Validate3D");
			}
			AssetBuilderEnvironmentHelper.UpdateAssetBuilderRibbonTitle();

			if (this.IsEditAsset)
			{
				doc.AssetBuilderContext.CurrentAssetVersion = AssetBuilderUtil.GetSelectedBlockIDVersion(doc);
				// With an earlier context, the saved version is carried over, so unpublished
				// changes from that session still trigger the save prompt. Otherwise saved equals
				// current, and the prompt appears only if the version changes later.
				if (bIsContextNull)
				{
					doc.AssetBuilderContext.CurrentSavedVersion = lastSavedVersion;
				}
				else
				{
					doc.AssetBuilderContext.CurrentSavedVersion = doc.AssetBuilderContext.CurrentAssetVersion;
				}
			}

			AssetBuilderEnvironmentHelper.ActiveAssetBuilderTab();
			AssetBuilderUtil.SaveEnterLeaveAB(doc, bEnter: true);
		}

		public bool IsEditAsset { get; set; }

		/// <summary>
		/// Returns the first block that is neither anonymous nor a layout, in table order, or null
		/// if there is none. Returning inside the using block disposes the transaction.
		/// </summary>
		private BlockTableRecord GetEditBlockDefinition(Autodesk.AutoCAD.ApplicationServices.Document doc)
		{
			var db = doc.Database;
			using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
			{
				BlockTable bt = (BlockTable)db.TransactionManager.GetObject(db.BlockTableId, OpenMode.ForRead, false);
				foreach (var btr in bt.AsEnumerable().Cast<BlockTableRecord>(OpenMode.ForRead, openErased: false, openLockedLayer: false))
				{
					if (!btr.IsAnonymous && !btr.IsLayout)
					{
						return btr;
					}
				}
			}
			return null;
		}

		private BlockTableRecord GetSelectedBlockDefinition(Autodesk.AutoCAD.ApplicationServices.Document doc, out bool bUnqualifiedBlockSelectedinGraphics)
		{
			bUnqualifiedBlockSelectedinGraphics = false;
			ObjectId id;

			PromptSelectionResult psr = doc.Editor.SelectImplied();
			// Only a pick set of exactly one object is used. Several objects, or none, give null.
			if (psr == null || psr.Status != PromptStatus.OK || psr.Value.Count > 1)
			{
				return null;
			}
			id = psr.Value[0].ObjectId;
			using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
			{
				var blockReferenceRXClass = RXObject.GetClass(typeof(BlockReference));
				if (!id.IsValid || id.ObjectClass != blockReferenceRXClass)
				{
					return null;
				}
				var br = (BlockReference)trans.GetObject(id, OpenMode.ForWrite);
				var btr = (BlockTableRecord)trans.GetObject(br.BlockTableRecord, OpenMode.ForRead);
				// A publishable definition is returned. Otherwise the out flag is set and null is
				// returned.
				if (AssetBuilderUtil.BlockCanBePublished(btr))
					return btr;
				bUnqualifiedBlockSelectedinGraphics = true;
			}
			return null;
		}
	}
}
