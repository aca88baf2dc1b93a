// Stand-in for the host's snap and geometry overrules and command classes (part 001's asset builder needs): the
// stand-in does no object snapping and computes no intersections, so these overrules are recorded as added and reached
// only by code that calls them.
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Names a class of the assembly that holds command methods. The stand-in's loader registers the command
    /// methods of every type, so it reads none of these.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class CommandClassAttribute : Attribute
    {
        public CommandClassAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>The kinds of object snap.</summary>
    public enum ObjectSnapModes
    {
        ModeEnd = 1, ModeMid, ModeCenter, ModeNode, ModeQuad, ModeIntersection, ModeIns, ModePerpendicular, ModeTangent, ModeNear
    }

    /// <summary>Which of two curves an intersection may extend.</summary>
    public enum Intersect { OnBothOperands, ExtendThis, ExtendArgument, ExtendBoth }

    /// <summary>Overrules the snap points an entity offers.</summary>
    public abstract partial class OsnapOverrule : Overrule
    {
        /// <summary>The entity's own snap points: the stand-in computes none, so none are added.</summary>
        public virtual void GetObjectSnapPoints(Entity entity, ObjectSnapModes mode, IntPtr gsSelectionMark, Point3d pickPoint,
            Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds) { }

        /// <summary>As above, for an entity inside a block placed by the insertion matrix.</summary>
        public virtual void GetObjectSnapPoints(Entity entity, ObjectSnapModes mode, IntPtr gsSelectionMark, Point3d pickPoint,
            Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds, Matrix3d insertion) { }

        /// <summary>Whether the entities inside a block placed by this entity can be snapped to.</summary>
        public virtual bool IsContentSnappable(Entity entity) => true;
    }

    /// <summary>Overrules the points where an entity meets another.</summary>
    public abstract partial class GeometryOverrule : Overrule
    {
        /// <summary>The entities' own intersection points, projected onto the plane: the stand-in computes none.</summary>
        public virtual void IntersectWith(Entity entity, Entity other, Intersect intersectType, Plane projectionPlane,
            Point3dCollection points, IntPtr thisGsMarker, IntPtr otherGsMarker) { }

        /// <summary>The entities' own intersection points: the stand-in computes none.</summary>
        public virtual void IntersectWith(Entity entity, Entity other, Intersect intersectType, Point3dCollection points,
            IntPtr thisGsMarker, IntPtr otherGsMarker) { }
    }
}
