/*
 * Defines a command that is always reported as executable and does nothing when run, because
 * OnExecute is empty. Its CommandMethod flags keep it out of the block editor and paper space. The
 * constructor stores the command name as CommandString for the base class.
 */
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Ribbon;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// The FACT_POINTCLOUDRV command
    /// </summary>
    internal sealed class RealViewIndicatorGroupCommand : FactoryAddinCommand, IUICommand
    {
        #region FIELDS
        public const string COMMAND_STRING = "FACT_POINTCLOUDRV";
        #endregion

        public RealViewIndicatorGroupCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            CommandString = COMMAND_STRING;
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("FACT",
                                                COMMAND_STRING,
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor |
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoPaperSpace)]
        public override void ACADEntryPoint()
        {
            this.Execute();
        }

        #region COMMAND      

        /// <summary>
        /// Returns true with no checks, so the command is enabled in every state.
        /// </summary>
        protected override bool OnCanExecute()
        {
            return true;
        }

        protected override void OnExecute(FactoryDocument mdiActiveDocument)
        {
        }
        #endregion
    }
}
