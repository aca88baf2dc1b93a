/*
 * Defines the FACT_Rotate3D AutoCAD command, which is unavailable in paper space and in the block
 * editor. Its entry point calls Execute only when IsExecuteCommandsInsideAB allows it, and
 * OnCanExecute makes the command available only while the 3D-model validation flag is set. The
 * execute override adds no work of its own.
 */
namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    using Autodesk.Factory.AutoCAD.Addin.Ribbon;
    using Autodesk.Factory.AutoCAD.Runtime.Objects;

    /// <summary>
    /// This command is used to perform 3d rotate using gizmos.
    /// </summary>
    internal sealed class Gizmo_RotateCommand : FactoryAddinCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_Rotate3D";

        public Gizmo_RotateCommand()
            : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            this.CommandString = COMMAND_STRING;
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod(GROUP_NAME, COMMAND_STRING, Autodesk.AutoCAD.Runtime.CommandFlags.NoPaperSpace | Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor)]
        public override void ACADEntryPoint()
        {
            if (IsExecuteCommandsInsideAB())
            {
                // Reached only when IsExecuteCommandsInsideAB returns true; otherwise the command
                // does nothing.
                this.Execute();
            }
        }

        protected override bool OnCanExecute()
        {
            return SendStringToExecuteCommandHandler.IsValidating3dModel;
        }

        protected override void OnExecute(FactoryDocument mdiActiveDocument)
        {
        }
    }
}
