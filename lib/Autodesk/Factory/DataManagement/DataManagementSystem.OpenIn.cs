using System.IO;
using Autodesk.Factory.FileManagementSystem.Common;

namespace Autodesk.Factory.DataManagement
{
    public static partial class DataManagementSystem
    {
        /// <summary>
        /// Readies a layout to be opened in another design program, which keeps its own file of the layout beside it (the
        /// layout's name with the program's file extension): the layout's file and data file and that file are made editable
        /// (a managed one brought to the vault's latest revision first). False when one of them may not be written.
        /// </summary>
        public static bool MakeFileReadyBeforeOpenInCadXCommand(string layoutPath, string programFileExtension) =>
            FactoryFileManagementSystem.MakeFileWithRefsEditable(layoutPath, new FactoryFileFilterSetting(), true, true) &&
            FactoryFileManagementSystem.MakeFilesEditable(new[] { Path.ChangeExtension(layoutPath, programFileExtension) }, false);
    }
}
