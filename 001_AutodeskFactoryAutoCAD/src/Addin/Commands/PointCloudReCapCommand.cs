/*
 * Provides an AutoCAD command that launches the ReCap application. OnCanExecute reports the
 * command as available only when ReCap is installed. OnExecute checks again before launching, so
 * running it without ReCap does nothing. The launch call gets null for both arguments, and the
 * document passed in is not used.
 */
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.Interop.ReCapAutomation;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    internal sealed class PointCloudReCapCommand : FactoryAddinCommand, IUICommand
    {
        #region FIELDS
        public const string COMMAND_STRING = "FACT_PointCloudReCap";
        #endregion

        public PointCloudReCapCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// NoBlockEditor and NoPaperSpace stop AutoCAD from running the command in the block editor
        /// or in paper space.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("FACT",
                                                COMMAND_STRING,
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor |
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoPaperSpace)]
        public override void ACADEntryPoint()
        {
            this.Execute();
        }

        #region COMMAND      

        protected override bool OnCanExecute()
        {
            return ReCapAutomation.IsReCapInstalled();
        }

        protected override void OnExecute(FactoryDocument mdiActiveDocument)
        {
            if (ReCapAutomation.IsReCapInstalled())
            {
                ReCapAutomation.LanunchReCapApplication(null, null);
            }
        }
        #endregion
    }
}
