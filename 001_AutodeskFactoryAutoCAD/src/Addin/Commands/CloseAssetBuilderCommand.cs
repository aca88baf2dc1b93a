/*
 * Ends an Asset Builder session. When the document is marked to be closed and the asset version
 * differs from the saved one, the user is asked Yes, No or Cancel. Yes runs the publish command,
 * and Cancel sets ExitAssetEditorCancelled and stops. If the session is not cancelled, the
 * environment is left and, for a document marked to be closed, it is closed without saving. The
 * pick set is then cleared.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Misc;
using System.Threading.Tasks;
using System.Windows;

[assembly: CommandClass(typeof(Autodesk.Factory.AutoCAD.Addin.Commands.CloseAssetBuilderCommand))]

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
	/// <summary>
	/// Command to close asset builder active document and switch to the last active document.
	/// usage: enter the command under active Asset Builder document.
	/// </summary>
	internal sealed class CloseAssetBuilderCommand : FactoryAddinCommand, IUICommand
	{
		/// <summary>
		/// EnterAssetBuilderCommand runs this command as _FACT_FinishAssetBuilder to end an active
		/// session before it opens a new one.
		/// </summary>
		public const string COMMAND_STRING = "FACT_FinishAssetBuilder";

		public CloseAssetBuilderCommand()
			: base(AddinCommandFlags.AutoCreateFactoryDocument)
		{
			CommandString = COMMAND_STRING;
		}

		[CommandMethod("FACT", COMMAND_STRING, null, CommandFlags.Modal)]
		public override void ACADEntryPoint()
		{
			if (Autodesk.Factory.AutoCAD.Addin.AddinCommand.IsExecuteCommandsInsideAB())
			{
				Execute();
			}
		}

		protected override void OnExecute(FactoryDocument doc)
		{
			var ed = doc.NativeDocument.Editor;
			// Reset first, so that a Cancel from an earlier run cannot stop this one.
			doc.AssetBuilderContext.ExitAssetEditorCancelled = false;
			var bNeedClose = doc.AssetBuilderContext.NeedCloseDocument;
			// The versions are compared ignoring case, so "A1" against "a1" counts as unchanged
			// and no prompt is shown.
			if (bNeedClose && string.Compare(doc.AssetBuilderContext.CurrentAssetVersion, doc.AssetBuilderContext.CurrentSavedVersion, System.StringComparison.OrdinalIgnoreCase) != 0)
			{
				var result = FactoryCore.DialogService.ShowMessageBox(null
					, Resources.EditAsset_SaveWarning_Description
					, Resources.EditAsset_Prompt_Title
					, MessageBoxButton.YesNoCancel
					, MessageBoxImage.Question);

				if (result == MessageBoxResult.Cancel)
				{
					doc.AssetBuilderContext.ExitAssetEditorCancelled = true;
				}

				if (result == MessageBoxResult.Yes)
				{
					ed.Command("_FACT_PublishAsset");
				}

				// A No answer leaves the flag false, so the code falls through and closes without
				// publishing.
				if (doc.AssetBuilderContext.ExitAssetEditorCancelled)
				{
					return;
				}
			}
			AssetBuilderEnvironmentHelper.OnLeaveAssetBuilderEnvironment(doc);

			if (bNeedClose)
			{
				// The close is queued on a background task that passes it to
				// RunInUiThread.WrapperInvoke, so this method goes on without waiting for the
				// document to close.
				Task.Factory.StartNew(() => {
					RunInUiThread.WrapperInvoke(() =>
					{
						doc.NativeDocument.CloseAndDiscard();
					});
				});
			}
			// An empty array clears the implied (pickfirst) selection.
			ed.SetImpliedSelection(new ObjectId[0]);
		}

	}
}
