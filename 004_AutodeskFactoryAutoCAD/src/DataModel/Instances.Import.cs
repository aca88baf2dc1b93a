using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;

namespace Autodesk.Factory.Models
{
    public sealed partial class ProductInstance
    {
        /// <summary>A new product of the drawing: a top product, or a part of the parent product; reported as created to the model's listeners when asked.</summary>
        public ProductInstance(ModelsContainer modelsContainer, string displayName, bool notifyCreated, ProductInstance parentInstance)
            : base(New(modelsContainer, displayName, parentInstance))
        {
            if (notifyCreated)
                ModelsContainer.OnContainerModified(this, ModifyCode.Create);
        }

        static ObjectId<Product> New(ModelsContainer modelsContainer, string displayName, ProductInstance parent)
        {
            var product = ModelsContainer.NewObject<Product>("FactProduct");
            product.DisplayName = displayName;
            var id = modelsContainer.Add(product);
            if (parent == null)
                modelsContainer.ObjectId.UseForWrite(c => c.AddProductRoot(id['w']));
            else
                parent.ObjectId.UseForWrite(p => p.AddChild(id['w']));
            return id;
        }
    }

    public sealed partial class OperationInstance
    {
        /// <summary>Adds the part the operation takes in, with the quantity it takes (added to its input quantity).</summary>
        public void AddInputPart(ProductInstance part, int quantity) => ObjectId.UseForWrite(op =>
        {
            op.AddInputPart(part.ObjectId);
            op.AddInputProduct(quantity);
        });

        /// <summary>Adds the part the operation puts out; it puts out the quantity it takes in, which the input part gave.</summary>
        public void AddOutputPart(ProductInstance part, int quantity) => AddOutputPart(part);
    }
}
