namespace Autodesk.Factory.FileManagementSystem.Common.Interface
{
    /// <summary>Finds the files a file of one program (the CAD host, the design programs) refers to.</summary>
    public interface IFileReferenceSniffer
    {
    }
}
