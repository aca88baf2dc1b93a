/*
 * Registers `FACT_CreateStation`, which hands station creation for the active factory document to
 * `CreateResourceHelper.CreateResource`. The `UsePickSet` flag lets the command receive objects
 * preselected before it starts.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Addin.API;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;


namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    [System.Runtime.InteropServices.Guid("D22BF53A-8178-48D7-BDE9-5A37B6C75099")]
    internal sealed class CreateResourceCommand :
        FactoryAddinCommand, IUICommand
    {
        public const string COMMAND_STRING = "FACT_CreateStation";

        public CreateResourceCommand()
            : base (AddinCommandFlags.AutoCreateFactoryDocument)
        {
            CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// Autocad execution point for this command - do not remove
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("FACT", COMMAND_STRING, Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public override void ACADEntryPoint()
        {
            this.Execute();
        }

        protected override bool OnCanExecute()
        {
            // Unlike the routing commands, no existing stations or products are required; only the
            // xref-edit and model-space checks apply.
            return (FactoryAddin.RibbonViewModel.NotInPlaceEditXRef &&
                    FactoryAddin.RibbonViewModel.InModelSpace);
        }

        protected override void OnExecute(FactoryDocument facDoc)
        {
            CreateResourceHelper.CreateResource(facDoc);
        }
    }
}
