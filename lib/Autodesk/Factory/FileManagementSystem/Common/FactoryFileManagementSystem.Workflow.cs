using System.Collections.Generic;
using Autodesk.Factory.FileManagementSystem.Common.Interface;
using Autodesk.Factory.FileManagementSystem.Vault;

namespace Autodesk.Factory.FileManagementSystem.Common
{
    /// <summary>How a file-management step may act: whether it may ask the user, and whether it may wait until later.</summary>
    public class FileManageActionExecuteSettings
    {
        public bool Interactable { get; set; }

        public bool DelayExecute { get; set; }
    }

    public static partial class FactoryFileManagementSystem
    {
        /// <summary>The extension of the files the mechanical design program opens a layout as.</summary>
        public const string INV_FILE_EXT = ".iam";

        /// <summary>The extension of the files the design review program opens a layout as.</summary>
        public const string NWS_FILE_EXT = ".nwd";

        public static IFileReferenceSniffer HostFileReferenceSniffer { get; private set; }

        public static IList<IFileReferenceSniffer> OtherFileReferenceSniffers { get; private set; } = new List<IFileReferenceSniffer>();

        public static VaultManagementSystem FileManagementSystem { get; private set; }

        /// <summary>The settings of the workflow step under way; null between steps.</summary>
        public static FileManageActionExecuteSettings CurrentActionSettings { get; private set; }

        /// <summary>Sets the sniffers of the host's and the other programs' files and the system the files are managed in.</summary>
        public static void Initialize(IFileReferenceSniffer hostFileReferenceSniffer, IList<IFileReferenceSniffer> otherFileReferenceSniffers, VaultManagementSystem fileManagementSystem)
        {
            HostFileReferenceSniffer = hostFileReferenceSniffer;
            OtherFileReferenceSniffers = otherFileReferenceSniffers;
            FileManagementSystem = fileManagementSystem;
        }

        /// <summary>Begins a workflow step (a command, a check-in, a document switch) with how it may act.</summary>
        public static void PreWorkflowAction(FileManageActionExecuteSettings settings) => CurrentActionSettings = settings;

        /// <summary>Ends the workflow step begun on the file.</summary>
        public static void PostWorkflowAction(string fileName) => CurrentActionSettings = null;
    }
}
