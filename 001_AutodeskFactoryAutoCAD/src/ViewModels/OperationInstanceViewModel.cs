/*
 * Wraps an OperationInstance as a tree node that knows its parent node and keeps an observable
 * list of child nodes, so bound views see changes to it; ToString shows the instance's display
 * name.
 */
using System.Collections.ObjectModel;
using Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    internal sealed class OperationInstanceViewModel
    {
        public OperationInstance OperationInstance { get; set; }

        public OperationInstanceViewModel ParentOperation { get; set; }

        public override string ToString()
        {
            return OperationInstance.DisplayName;
        }

        public OperationInstanceViewModel(OperationInstance instance) 
        {
            OperationInstance = instance;
            Children = new ObservableCollection<OperationInstanceViewModel>();
        }

        public ObservableCollection<OperationInstanceViewModel> Children { get; private set; }
    }
}
