/*
 * Browser tree node for a product instance shown as a part. It keeps the base node behaviour and
 * only supplies the part icon, creating a new BitmapImage from BuiltInImages.PartUri on every
 * read.
 */
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    internal sealed class PartNodeViewModel : FactoryNodeViewModel
    {
        public PartNodeViewModel(ProductInstance part, BrowserNodeViewModel parent, FactoryDocument doc)
            : base(part, parent, doc)
        {
        }

        #region Override BrowserNodeViewModel

        public override ImageSource ImageSource => new BitmapImage(BuiltInImages.PartUri);

        #endregion
    }

}
