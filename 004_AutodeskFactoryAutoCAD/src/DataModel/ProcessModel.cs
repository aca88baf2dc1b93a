// The process model's members that part 001 uses: operation and transportation types of operations and links, the
// input part of an operation, taking jobs and products out of the container, a product's identifier.
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.RealDWG.Core;

namespace Autodesk.Factory.AutoCAD.Models
{
    public sealed partial class Operation
    {
        /// <summary>The id of the operation's type in the drawing's operation preferences; empty when it has none.</summary>
        public unsafe Guid OperationType
        {
            get { return Guid.TryParse(Module1.getOperationType(GetReadEnabledImpObj()), out var id) ? id : Guid.Empty; }
            set { Module1.setOperationType(GetWriteEnabledImpObj(), value.ToString()); }
        }
    }

    public sealed partial class OperationConnection
    {
        /// <summary>The id of the link's transportation type in the drawing's operation preferences; empty when it has none.</summary>
        public unsafe Guid TransportationType
        {
            get { return Guid.TryParse(Module1.getTransportationType(m_pReadEnabledFactOperationConnection), out var id) ? id : Guid.Empty; }
            set { Module1.setTransportationType(GetWriteEnabledImpObj(), GetContainingObj(), value.ToString()); }
        }

        /// <summary>The name of the link's transportation type; setting a name no type has leaves the type as it is.</summary>
        public string TransportationTypeName
        {
            get { return ProcessTypes.Preferences(ObjectId.Database).Transportations.FirstOrDefault(t => t.TransportationID == TransportationType)?.Name ?? string.Empty; }
            set
            {
                var type = ProcessTypes.Preferences(ObjectId.Database).Transportations.FirstOrDefault(t => t.Name == value);
                if (type != null) ObjectId.UseForWrite(op => op.NextOperation.TransportationType = type.TransportationID);
            }
        }
    }

    public sealed partial class OperationProduct
    {
        /// <summary>The operation the product entry belongs to.</summary>
        public Operation Operation => m_containingObject;

        /// <summary>The operation's (first) input part; null when it has none.</summary>
        public unsafe ProductInstance Part
        {
            get
            {
                var parts = ObjectIdCollection.AsArray<Product>(Module1.getInputParts((FactOperation*)m_containingObject.UnmanagedObject.ToPointer()),
                    (AcDbObject*)m_containingObject.UnmanagedObject.ToPointer());
                var part = parts.FirstOrDefault(id => !id.IsNull && !id.IsErased);
                return part.IsNull ? null : new ProductInstance(null, part);
            }
        }
    }

    public sealed partial class Container
    {
        /// <summary>Takes a job out of the drawing's jobs; false when it was not one.</summary>
        public unsafe bool RemoveOperationRoot(ObjectId<Operation> operation) => Module1.removeOperationRoot(GetWriteEnabledImpObj(), operation.Id);

        /// <summary>Takes a product out of the drawing's top products; false when it was not one.</summary>
        public unsafe bool RemoveProductRoot(ObjectId<Product> product) => Module1.removeProductRoot(GetWriteEnabledImpObj(), product.Id);
    }

    static class ProcessTypes
    {
        /// <summary>The operation preferences the drawing holds (the user's or the defaults when it holds none).</summary>
        internal static OperationPreferences Preferences(Database database) => FactoryPreferences.CreateInstance<OperationPreferences>(database);

        internal static unsafe string GetIdentifier(Product product) => Module1.getIdentifier(Module1.FactProduct_(product));

        internal static unsafe void SetIdentifier(Product product, string value) => Module1.setIdentifier(Module1.FactProduct_(product), value);

        internal static unsafe bool RemoveChild(Product product, ObjectId<Product> child) => Module1.removeChild(Module1.FactProduct_(product), child.Id);
    }
}
