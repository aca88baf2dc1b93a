/*
 * Browser node with no data object and no parent, built only from a factory document, that always
 * shows the operation icon through a new bitmap on each read.
 */
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Models.API;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    internal sealed class PathNodeViewModel : FactoryNodeViewModel
    {
        public PathNodeViewModel(FactoryDocument doc) 
            : base(null, null, doc)
        {
        }

        public override ImageSource ImageSource
        {
            get
            {
                return new BitmapImage(BuiltInImages.OperationUri);
            }
        }
    }
}
