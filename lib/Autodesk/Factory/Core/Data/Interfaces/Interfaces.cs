namespace Autodesk.Factory.Core.Data.Interfaces
{
    /// <summary>What the product's data layer asks of the CAD side about its documents.</summary>
    public interface IFactoryDocumentUtility
    {
        /// <summary>Where the data model of a CAD document is kept; the document becomes a factory document.</summary>
        object GetCADDataContainer(object cadDocument);

        void MarkDocumentAsFactoryDocument(object cadDocument);
    }

    /// <summary>How a command run for a caller reports back: its result, or the text that stands for no valid result.</summary>
    public interface ICommandCallbacks
    {
        string InvalidResult { get; }

        void Done(string result);
    }
}
