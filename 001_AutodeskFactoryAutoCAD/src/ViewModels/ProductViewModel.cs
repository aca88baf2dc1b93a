/*
 * Builds a standalone product tree from a models container, separate from the browser node
 * classes. The constructor reads a product's child ids, picks the product or part icon, and
 * recurses to create a node for each child. Each child is linked back through ParentProduct.
 * FindChild searches this tree depth-first for a given instance. Setting Name, IsSelected or
 * IsExpanded raises change notices, and Name also broadcasts a "ProductNameChanged" message
 * through the core messenger.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;
using Autodesk.Factory.Core.Wpf.Controls;
using Autodesk.Factory.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    internal sealed class ProductViewModel : ObservableObject, ISelectableExpandable
    {
        private string m_name;

        public string Name
        {
            get { return m_name; }
            set
            {
                // There is no equality check, so every assignment, even of the same name, sends
                // the messenger message and PropertyChanged.
                m_name = value;
                FactoryCore.Messenger.NotifyColleagues("ProductNameChanged", null, this);
                OnPropertyChanged("Name");
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public bool IsPropertyChanged { get; set; }

        public ProductViewModel ParentProduct { get; set; }

        public ObservableCollection<ProductViewModel> Children { get { return m_children; } }
        private readonly ObservableCollection<ProductViewModel> m_children = new ObservableCollection<ProductViewModel>();

        public ProductViewModel(ModelsContainer modelsContainer, Autodesk.Factory.AutoCAD.DatabaseServices.ObjectId<Autodesk.Factory.AutoCAD.Models.Product> productId)
        {
            // The child ids are read once and used both to choose the icon and to build the child
            // nodes.
            var childrenIds = productId.Use(p => p.Children);
            System.Windows.Media.ImageSource image;
            try
            {
                    image = childrenIds.Any() ?
                    new System.Windows.Media.Imaging.BitmapImage(BuiltInImages.ProductUri) :
                    new System.Windows.Media.Imaging.BitmapImage(BuiltInImages.PartUri);
            }
            catch(System.IO.IOException)
            {
                // If the image resource cannot be read, the node is left with no icon and is still
                // built.
                image = null;
            }
            this.ImageSource = image;
            // Writes the field directly, so no rename message is sent while the tree is built.
            this.m_name = productId.Use(p => p.DisplayName);
            ProductInstance = new ProductInstance(modelsContainer, productId);
            foreach (Autodesk.Factory.AutoCAD.DatabaseServices.ObjectId<Autodesk.Factory.AutoCAD.Models.Product> childProductId in childrenIds)
            {
                ProductViewModel vm = new ProductViewModel(modelsContainer, childProductId);
                Children.Add(vm);
                // ParentProduct is set only after the child's constructor returns, so a child
                // cannot reach its parent while its own subtree is being built.
                vm.ParentProduct = this;
            }
        }

        /// <summary>
        /// Searches only the descendants, not this node itself, checking each child before its
        /// subtree. It compares instances with ==, returns the first match or null, and throws for
        /// a null argument.
        /// </summary>
        public ProductViewModel FindChild(ProductInstance productInstance)
        {
            if (productInstance == null)
                throw new ArgumentNullException("productInstance");
            ProductViewModel ret = null;

            foreach (var child in Children)
            {
                if (child.ProductInstance == productInstance)
                {
                    ret = child;
                    break;
                }
                ret = child.FindChild(productInstance);
                if (ret != null)
                    break;
            }
            return ret;
        }

        public event EventHandler SelectChangeEventHandler;
        private bool m_isSelected;
        public bool IsSelected
        {
            get
            {
                return this.m_isSelected;
            }
            set
            {
                this.m_isSelected = value;
                if (this.SelectChangeEventHandler != null)
                    this.SelectChangeEventHandler(this, null);
                this.OnPropertyChanged("IsSelected");
            }
        }
        private bool m_isExpanded;
        public bool IsExpanded
        {
            get
            {
                return this.m_isExpanded;
            }
            set
            {
                this.m_isExpanded = value;
                this.OnPropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Gets or sets the image source.
        /// </summary>
        /// <value>
        /// The image source.
        /// </value>
        public System.Windows.Media.ImageSource ImageSource { get; set; }

        readonly ProductInstance ProductInstance;
    }
}
