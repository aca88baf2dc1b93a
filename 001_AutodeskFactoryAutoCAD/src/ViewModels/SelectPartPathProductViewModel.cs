/*
 * Builds the product tree for the part-path selection page and tracks which product is selected.
 * The constructor reads the product root ids from the models container inside a transaction and
 * creates an expanded ProductViewModel for each. It then walks every product in the tree and
 * subscribes to its select-change event. Those events keep SelectedProduct, which raises
 * PropertyChanged, in step with the IsSelected flags.
 */
using System.Collections.ObjectModel;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;
using System;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    /// <summary>
    /// ViewModel for SelectPartsPath page. It bundles the Part Path in Layout.
    /// </summary>
    internal sealed class SelectPartPathProductViewModel : ObservableObject
    {
        private ProductViewModel m_selectedProduct;

        public FactoryDocument FactoryDocument { get; private set; }

        public ObservableCollection<ProductViewModel> RootProducts { get; set; }

        public ProductViewModel SelectedProduct
        {
            get
            {
                return m_selectedProduct;
            }
            private set
            {
                m_selectedProduct = value;
                OnPropertyChanged("SelectedProduct");
            }
        }


        public SelectPartPathProductViewModel(ICurrentEditContext context)
        {
            // Casts to the concrete FactoryDocument, which throws InvalidCastException if the
            // context holds another document type.
            FactoryDocument = (FactoryDocument)context.FactoryDocument;

            // Init view model

            RootProducts = new ObservableCollection<ProductViewModel>();
            using (FactoryDocument.NativeDocument.Database.TransactionManager.StartTransaction())
            {
                var modelsContainer = FactoryDocument.ResourceService.FactoryModel.ModelsContainer;
                foreach (var productId in modelsContainer.ProductRoots)
                {
                    var productViewModel = new ProductViewModel(modelsContainer, productId);

                    // Expand root product
                    productViewModel.IsExpanded = true;

                    RootProducts.Add(productViewModel);
                }
            }

            // Register selected event handler
            foreach (ProductViewModel rootProduct in RootProducts)
            {
                // Runs after loading, so the handler reaches every product whose children exist at
                // this point.
                RegisterSelectedEventHandler(rootProduct);
            }
        }

        private void RegisterSelectedEventHandler(ProductViewModel product)
        {
            product.SelectChangeEventHandler += OnSelectedProductChanged;

            foreach (ProductViewModel child in product.Children)
            {
                RegisterSelectedEventHandler(child);
            }
        }

        /// <summary>
        /// Example: selecting A sets SelectedProduct to A, and then selecting B sets it to B. A's
        /// later deselect event changes nothing, because A is no longer current. Deselecting the
        /// current product sets it to null.
        /// </summary>
        private void OnSelectedProductChanged(object sender, EventArgs e)
        {
            var productViewModel = sender as ProductViewModel;
            if (productViewModel == null)
            {
                return;
            }

            // Update selected product
            if (SelectedProduct == productViewModel && !productViewModel.IsSelected)
            {
                SelectedProduct = null;
            }
            else if (SelectedProduct != productViewModel && productViewModel.IsSelected)
            {
                SelectedProduct = productViewModel;
            }
        }
    }
}
