// The data model's members of the process objects: names, a station's base point and identifier, an operation's
// station, parts and links, the explicit path of a link, the container's resource root.
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.Models
{
    public partial class Object
    {
        public unsafe string DisplayName
        {
            get { return Module1.getDisplayName(GetReadEnabledImpObj()); }
            set { Module1.setDisplayName(GetWriteEnabledImpObj(), value); }
        }
    }

    public sealed partial class Resource
    {
        /// <summary>The station's base (connection) point: the base point among its entities (kept first); null when it has none.</summary>
        public ObjectId<BasePoint> BasePointId =>
            new ObjectId<BasePoint>(Entities.FirstOrDefault(id => id.IsValid && id.ObjectClass.Name == "FactBasePoint"));

        public unsafe string Identifier
        {
            get { return Module1.getIdentifier(GetReadEnabledImpObj()); }
            set { Module1.setIdentifier(GetWriteEnabledImpObj(), value); }
        }

        /// <summary>Drops a child; false when it was not one.</summary>
        public unsafe bool RemoveChild(ObjectId<Resource> child) => Module1.removeResource(GetWriteEnabledImpObj(), child.Id);

        /// <summary>The resource this one was added to; still known once it is taken out again.</summary>
        public unsafe ObjectId<Resource> Parent => new ObjectId<Resource>(Module1.getParent(GetReadEnabledImpObj()));
    }

    public sealed partial class Operation
    {
        /// <summary>The station the operation runs at; null when none is assigned.</summary>
        public unsafe ObjectId<Resource> PrimaryResource
        {
            get { return new ObjectId<Resource>(Module1.getPrimaryResource(GetReadEnabledImpObj())); }
            set { Module1.setPrimaryResource(GetWriteEnabledImpObj(), value.Id); }
        }

        /// <summary>The operation whose link leads here; null for a job and a job's first operation.</summary>
        public unsafe ObjectId<Operation> PreviousOperation
        {
            get { return new ObjectId<Operation>(Module1.getPreviousOperation(GetReadEnabledImpObj())); }
            set { Module1.setPreviousOperation(GetWriteEnabledImpObj(), value.Id); }
        }

        /// <summary>A job's first operation.</summary>
        public unsafe ObjectId<Operation> RootOperation
        {
            get { return new ObjectId<Operation>(Module1.getRootOperation(GetReadEnabledImpObj())); }
            set { Module1.setRootOperation(GetWriteEnabledImpObj(), value.Id); }
        }

        public unsafe void AddInputPart(ObjectId<Product> part) => Module1.addPart(Module1.getInputParts(GetWriteEnabledImpObj()), part.Id);

        public unsafe void AddOutputPart(ObjectId<Product> part) => Module1.addPart(Module1.getOutputParts(GetWriteEnabledImpObj()), part.Id);
    }

    public sealed partial class Container
    {
        /// <summary>The resource whose children are the drawing's stations.</summary>
        public unsafe ObjectId<Resource> ResourceRootId
        {
            get { return new ObjectId<Resource>(Module1.GetContainerResourceRoot(GetReadEnabledImpObj())); }
            set { Module1.SetContainerResourceRoot(GetWriteEnabledImpObj(), value.Id); }
        }
    }

    /// <summary>The link of an operation to the next one, as the model sees it: its two ends and its path.</summary>
    public sealed partial class OperationConnection
    {
        /// <summary>The operation that holds the link.</summary>
        public ObjectId<Operation> ObjectId => new ObjectId<Operation>(m_containingObject.ObjectId);

        public ObjectId<Operation> OwnerOperation => ObjectId;

        public ObjectId<Operation> StartOperation => ObjectId;

        public OperationInstance StartOperationInstance => new OperationInstance(ObjectId);

        /// <summary>The operation linked to; null when the link leads nowhere.</summary>
        public unsafe ObjectId<Operation> NextOperation
        {
            get { return new ObjectId<Operation>(Module1.getLinkedOperation(m_pReadEnabledFactOperationConnection)); }
            set { Module1.setLinkedOperation(GetWriteEnabledImpObj(), GetContainingObj(), value.Id); }
        }

        public ObjectId<Operation> EndOperation => NextOperation;

        public OperationInstance EndOperationInstance => NextOperation.IsNull ? null : new OperationInstance(NextOperation);

        public unsafe ObjectId<Polyline> ExplicitPath
        {
            get { return new ObjectId<Polyline>(Module1.getExplicitPath(m_pReadEnabledFactOperationConnection)); }
            set { Module1.setExplicitPath(GetWriteEnabledImpObj(), GetContainingObj(), value.Id); }
        }

        /// <summary>The model's kind of path; an explicit path is kept as the id of its polyline.</summary>
        public ConnectionPathMode ConnectionPathMode
        {
            get { return PathMode == ConnectionMode.ExplictIDCollection ? ConnectionPathMode.ExplicitPath : (ConnectionPathMode)PathMode; }
            set
            {
                var mode = value == ConnectionPathMode.ExplicitPath ? ConnectionMode.ExplictIDCollection : (ConnectionMode)value;
                ObjectId.UseForWrite(op => op.NextOperation.PathMode = mode);
            }
        }

        /// <summary>The base points of the stations at the two ends (the origin where a station has none).</summary>
        public void GetConnectionStartEndPoints(out Point3d start, out Point3d end)
        {
            start = StartOperation.Use(op => op.PrimaryResource).GetBasePoint() ?? Point3d.Origin;
            end = NextOperation.IsNull ? start : NextOperation.Use(op => op.PrimaryResource).GetBasePoint() ?? Point3d.Origin;
        }
    }

    public static class BasePointExtensions
    {
        /// <summary>The position of a base point; null when there is none.</summary>
        public static Point3d? GetNullableBasePoint(this ObjectId<BasePoint> id) =>
            id.IsNull || id.IsErased ? (Point3d?)null : id.Use(p => p.Position);

        /// <summary>The position of a station's base point; null when the station or its point is missing.</summary>
        public static Point3d? GetBasePoint(this ObjectId<Resource> id) =>
            id.IsNull || id.IsErased ? null : id.Use(r => r.BasePointId).GetNullableBasePoint();
    }
}
