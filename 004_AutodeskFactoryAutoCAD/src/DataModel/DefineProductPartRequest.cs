using System;
using System.Collections.Generic;
using Autodesk.Factory.AutoCAD.Core.Objects;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.Core.Objects
{
    /// <summary>The product being edited, or the parent of a product to define (none: a product of the drawing's own).</summary>
    public class SelectedProductData
    {
        public ProductInstance EditProduct { get; set; }

        public ProductInstance ParentProduct { get; set; }
    }
}

namespace Autodesk.Factory.AutoCAD.Core.Requests
{
    /// <summary>
    /// Defines a product: a new one, named uniquely among its siblings, under the parent product or among the drawing's
    /// products; a product given for editing is kept as it is. Those showing the products are then told to refresh.
    /// </summary>
    public sealed class DefineProductPartRequest
    {
        readonly SelectedProductData m_productData;
        readonly Func<IEnumerable<ObjectId<Product>>, string> m_getUniqueDisplayName;

        public DefineProductPartRequest(SelectedProductData productData, Func<IEnumerable<ObjectId<Product>>, string> getUniqueDisplayName)
        {
            m_productData = productData ?? new SelectedProductData();
            m_getUniqueDisplayName = getUniqueDisplayName ?? throw new ArgumentNullException(nameof(getUniqueDisplayName));
        }

        public event EventHandler NeedsRefresh = delegate { };

        public void Execute(FactoryDatabase database)
        {
            if (database == null) throw new ArgumentNullException(nameof(database));
            if (m_productData.EditProduct == null)
                NewProduct(database.ResourceService.FactoryModel.ModelsContainer, m_productData.ParentProduct);
            NeedsRefresh(this, EventArgs.Empty);
        }

        void NewProduct(ModelsContainer modelsContainer, ProductInstance parent)
        {
            using (var tr = modelsContainer.Database.TransactionManager.StartTransaction())
            {
                var product = ModelsContainer.NewObject<Product>("FactProduct");
                product.DisplayName = m_getUniqueDisplayName(parent == null ? modelsContainer.ProductRoots : parent.ObjectId.Use(p => p.Children));
                var id = modelsContainer.Add(product);
                if (parent == null)
                    modelsContainer.ObjectId.UseForWrite(c => c.AddProductRoot(id['w']));
                else
                    parent.ObjectId.UseForWrite(p => p.AddChild(id['w']));
                tr.Commit();
                ModelsContainer.OnContainerModified(new ProductInstance(modelsContainer, id), ModifyCode.Create);
            }
        }
    }
}
