namespace Autodesk.Factory.Core.Browser
{
    /// <summary>The tree a browser palette shows for a drawing; it follows the drawing's changes only while its events are registered.</summary>
    public abstract class BrowserViewModel
    {
        public abstract void RefreshTree();

        public abstract void RegisterEvents();

        public abstract void UnRegisterEvents();
    }

    /// <summary>Makes the browser view model of a given id (a browser tab) for a document.</summary>
    public interface IBrowserViewModelFactory<TDocument>
    {
        BrowserViewModel Create(TDocument document, string id);
    }
}
