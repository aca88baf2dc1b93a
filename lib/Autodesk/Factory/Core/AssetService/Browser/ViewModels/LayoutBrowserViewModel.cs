using System.Collections.Generic;
using Autodesk.Factory.DataManagement;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.Core.AssetService.Browser.ViewModels
{
    /// <summary>The layout browser: the layout data files the user worked on last, newest first.</summary>
    public class LayoutBrowserViewModel : ObservableObject
    {
        public LayoutBrowserViewModel()
        {
            RecentLayoutList.Instance.Load();
        }

        public IReadOnlyList<string> Layouts => RecentLayoutList.Instance.Layouts;
    }
}
