using System;
using System.Windows;
using System.Windows.Input;
using Autodesk.Factory.Core.Browser;

namespace Autodesk.Factory.Core.Events
{
    /// <summary>What happened to a browser node, or to the data object an item of a browser shows.</summary>
    public class BrowserEventArgs : EventArgs
    {
        public BrowserEventArgs(BrowserNodeViewModel browserNodeViewModel, object dataObject)
        {
            BrowserNodeViewModel = browserNodeViewModel;
            DataObject = dataObject;
        }

        /// <summary>The node, for the browsers made of browser nodes; null for the others.</summary>
        public BrowserNodeViewModel BrowserNodeViewModel { get; }

        public object DataObject { get; }
    }

    /// <summary>A key pressed in a browser, on the item it shows.</summary>
    public class BrowserKeyEventArgs : BrowserEventArgs
    {
        public BrowserKeyEventArgs(BrowserNodeViewModel browserNodeViewModel, object dataObject, Key key) : base(browserNodeViewModel, dataObject)
        {
            Key = key;
        }

        public Key Key { get; }
    }

    /// <summary>A drag starting from a browser: the element it starts from and the node dragged.</summary>
    public class BrowserStartDragDropEventArgs : EventArgs
    {
        public BrowserStartDragDropEventArgs(DependencyObject dragDropDataSource, object dragDropObject)
        {
            DragDropDataSource = dragDropDataSource;
            DragDropObject = dragDropObject;
        }

        public DependencyObject DragDropDataSource { get; }

        public object DragDropObject { get; }
    }

    /// <summary>A drag over (or leaving) a browser node; the handler sets the effects the drop would have.</summary>
    public class BrowserDragDropEventArgs : EventArgs
    {
        public BrowserDragDropEventArgs(object dragDropTarget, DragDropEffects dragDropEffects)
        {
            DragDropTarget = dragDropTarget;
            DragDropEffects = dragDropEffects;
        }

        public object DragDropTarget { get; }

        public DragDropEffects DragDropEffects { get; set; }
    }

    /// <summary>
    /// The events of one browser (the asset browser, the resource browser), raised by its view and heard by the add-in.
    /// </summary>
    public class BrowserEvents
    {
        public event EventHandler<BrowserEventArgs> NodeSelected;
        public event EventHandler<BrowserEventArgs> DoubleClicked;
        public event EventHandler<BrowserEventArgs> DragStarted;
        public event EventHandler<BrowserEventArgs> PreviewingAsset;
        public event EventHandler<BrowserKeyEventArgs> OnKeyDown;
        public event EventHandler<BrowserStartDragDropEventArgs> BrowserStartDragDrop;
        public event EventHandler<BrowserDragDropEventArgs> BrowserDragOver;
        public event EventHandler<BrowserDragDropEventArgs> BrowserDragLeave;

        public void RaiseNodeSelected(object sender, BrowserEventArgs e) => NodeSelected?.Invoke(sender, e);
        public void RaiseDoubleClicked(object sender, BrowserEventArgs e) => DoubleClicked?.Invoke(sender, e);
        public void RaiseDragStarted(object sender, BrowserEventArgs e) => DragStarted?.Invoke(sender, e);
        public void RaisePreviewingAsset(object sender, BrowserEventArgs e) => PreviewingAsset?.Invoke(sender, e);
        public void RaiseKeyDown(object sender, BrowserKeyEventArgs e) => OnKeyDown?.Invoke(sender, e);
        public void RaiseBrowserStartDragDrop(object sender, BrowserStartDragDropEventArgs e) => BrowserStartDragDrop?.Invoke(sender, e);
        public void RaiseBrowserDragOver(object sender, BrowserDragDropEventArgs e) => BrowserDragOver?.Invoke(sender, e);
        public void RaiseBrowserDragLeave(object sender, BrowserDragDropEventArgs e) => BrowserDragLeave?.Invoke(sender, e);
    }
}
