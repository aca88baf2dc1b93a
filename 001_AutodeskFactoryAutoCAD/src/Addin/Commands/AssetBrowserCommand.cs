using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Core;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
  /// <summary>
  /// This is for showing the Asset Browser.
  /// </summary>
  internal sealed class AssetBrowserCommand : ToggleCommand, IUICommand
  {
    /// <summary>
    /// The palette opens through ToggleCommand; the close flag passed to the base selects which
    /// direction the toggle takes.
    /// </summary>
    public const string COMMAND_STRING = "FACT_AssetBrowser";

    ///////////////////////////////////////////////////////////////////////////////
    ///////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Default Constructor
    /// </summary>
    public AssetBrowserCommand()
      : base("AssetBrowserCommand", false)
    {
      CommandString = COMMAND_STRING;
    }

    ///////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Constructor
    /// </summary>
    public AssetBrowserCommand(bool close)
      : base("AssetBrowserCommand", close)
    {
      CommandString = COMMAND_STRING;
    }

    ///////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Entry point for ACAD commands.
    /// </summary>
    [CommandMethod("FACT", COMMAND_STRING, CommandFlags.NoUndoMarker)]
    public override void ACADEntryPoint()
    {
      //---------------------------------------------------
      // show the Asset browser palette set
      //
      Execute();
      //---------------------------------------------------
    }

    ///////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// ToggleCommand specific implementation
    /// </summary>
    protected override void OnExecute(Document doc)
    {
      //---------------------------------------------------
      // show the Asset browser palette set
      //
      var paletteSet = PaletteContainer.GetPaletteSet(PaletteContainer.WhichPalette.AssetBrowser);
      // Shows the shared Asset Browser palette set for the given document; the same set is fetched
      // each time rather than created.
      paletteSet.Show(doc);
      //---------------------------------------------------
    }

    ///////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Determines if a command is in progress
    /// </summary>
    /// <returns>true if a command is in progress otherwise false.</returns>
    private static bool IsActiveCommand()
    {
      string commandInProgress = Application.DocumentManager.MdiActiveDocument.CommandInProgress;
      // A null or empty CommandInProgress counts as no active command.
      if (commandInProgress != null && commandInProgress.Length > 0)
      {
        return true;
      }
      return false;
    }

  } // class AssetBrowserCommand


} // namespace Autodesk.Factory.AutoCAD.Addin.Commands
