/*
 * Runs the Asset Builder entry flow in edit mode. Because the constructor sets IsEditAsset, the
 * inherited OnExecute uses the drawing's first named block, hides the browser, marks the document
 * to be closed on finish and records the asset versions.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Runtime.Objects;

[assembly: CommandClass(typeof(Autodesk.Factory.AutoCAD.Addin.Commands.EnterAssetEditorCommand))]

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
	/// <summary>
	/// Command to enter Asset editor environment.
	/// </summary>
	internal sealed class EnterAssetEditorCommand : EnterAssetBuilderCommand
	{
		public const string COMMAND_STRING = "FACT_EnterAssetEditor";

		public EnterAssetEditorCommand()
		{
			CommandString = COMMAND_STRING;
			IsEditAsset = true;
		}

		[CommandMethod("FACT", COMMAND_STRING, null, CommandFlags.UsePickSet)]
		public override void ACADEntryPoint()
		{
			base.Execute();
		}

		protected override void OnExecute(FactoryDocument doc)
		{
			base.OnExecute(doc);
		}
	}
}
