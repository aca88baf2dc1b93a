using Autodesk.Factory.FileManagementSystem.Common.Interface;

namespace Autodesk.Factory.FileManagementSystem.Common
{
    /// <summary>Finds the files a drawing of the CAD host refers to (the host's file reference sniffer).</summary>
    public class AutoCADFileReferenceSniffer : IFileReferenceSniffer
    {
    }

    /// <summary>Finds the files a file of the mechanical design program (<see cref="FactoryFileManagementSystem.INV_FILE_EXT"/>) refers to.</summary>
    public class InventorFileReferenceSniffer : IFileReferenceSniffer
    {
    }

    /// <summary>Finds the files a file of the design review program (<see cref="FactoryFileManagementSystem.NWS_FILE_EXT"/>) refers to.</summary>
    public class NavisworksFileReferenceSniffer : IFileReferenceSniffer
    {
    }
}
