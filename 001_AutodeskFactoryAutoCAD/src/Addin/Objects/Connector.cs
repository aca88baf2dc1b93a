/*
 * Models one connector of an asset block reference and computes where it sits in world space and
 * how another asset must move to snap onto it. Each connector keeps the chain of block references
 * from the outermost parent down to the block that holds it, plus a local placement derived from
 * the connector's transform scaled by a units factor. WCS combines ParentTransform, the containing
 * block's transform with scale removed, and that local placement; ConnectTo aligns one connector
 * to another facing it to produce a snap position and angle. Drawing is done with an AutoCAD
 * transient that is created lazily by Draw and released by Clear.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    public class Connector
    {
        #region private data
        private Matrix3d m_transformation = Matrix3d.Identity;
        private ConnectorTransient m_ConnectorTransient;
        #endregion

        /// <summary>
        /// The connector transform's axes are kept as they are, but its translation is divided by
        /// unitsFactor; with a translation of (1000, 0, 0) and unitsFactor 1000 the local origin
        /// becomes (1, 0, 0). A unitsFactor of zero produces infinite or NaN coordinates.
        /// </summary>
        public Connector(AssetConnectors assetconnectors, List<BlockReference> blockStack, Matrix3d trans, double unitsFactor)
        {
            AssetConnectors = assetconnectors;
            ContainingBlockStack = blockStack;
            m_transformation = trans;
            UnitsConversionFactor = unitsFactor;
            Vector3d Origin = m_transformation.Translation/unitsFactor;
            var tempOrigin = new Point3d(Origin.X, Origin.Y, Origin.Z);
            ConnectorLocalTransform = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, tempOrigin, m_transformation.CoordinateSystem3d.Xaxis, m_transformation.CoordinateSystem3d.Yaxis, m_transformation.CoordinateSystem3d.Zaxis);
        }

        public Boolean Selected
        {
            // Reads as false whenever no transient has been drawn, and the setter is ignored in
            // that case, so selection state lives only in the transient.
            get  { return ((m_ConnectorTransient != null) && (m_ConnectorTransient.Selected)); }
            set { if (m_ConnectorTransient != null) m_ConnectorTransient.Selected = value; }
        }

        public void OnMouseHover(Boolean bValid)
        {
            if (m_ConnectorTransient != null)
            {
                m_ConnectorTransient.IsValid = bValid;
                m_ConnectorTransient.PreSelected = true;
            }
        }

        public void OnMouseLeave()
        {
            if (m_ConnectorTransient != null)
            {
                m_ConnectorTransient.PreSelected = false;
            }
        }

        public AssetConnectors AssetConnectors { get; set; }

        public double UnitsConversionFactor { get; set; }
        public Matrix3d ParentTransform { get; set; }

        /// <summary>
        /// Multiplies the parent block transforms from the first (outermost) element onward, giving
        /// P0 · P1 · … · Pn-2, which maps the containing block's space into world space. WCS reads
        /// ParentTransform, so this or the setter must run after the block stack changes.
        /// </summary>
        public void UpdateParentTransform()
        {
            var blockSequence = this.ParentBlockStack;
            var transform = Matrix3d.Identity;
            foreach (var block in blockSequence)
            {
                transform = transform.PostMultiplyBy(block.BlockTransform);
            }

            ParentTransform = transform;
        }

        public List<BlockReference> ParentBlockStack
        {
            get
            {
                var temp = new List<BlockReference>();
                // With a stack of one block there are no parents and the list is empty, so
                // UpdateParentTransform produces the identity.
                if (ContainingBlockStack.Count > 1)
                {
                    temp.AddRange(ContainingBlockStack.Take(ContainingBlockStack.Count - 1));
                }

                return temp;
            }
        }

        public bool IsStatic { get; set; }
        private BlockReference ContainingBlockRef
        {
            // The last element of the stack is the block that directly holds the connector; Last()
            // throws on an empty stack, so the stack must hold at least one reference.
            get { return ContainingBlockStack.Last(); }
        }
        public List<BlockReference> ContainingBlockStack { get; set; }
        public Matrix3d ConnectorLocalTransform { get; set; }
       
        public Matrix3d WCS
        {
            get
            {
                // The full containing-block-to-world matrix is ParentTransform · BlockTransform;
                // its Normal value is then divided out of all three axes so the connector frame is
                // not stretched by block scaling before the local placement is applied.
                var containingBlockToWorld = ContainingBlockRef.BlockTransform.PreMultiplyBy(ParentTransform);
                var scaleFactor = containingBlockToWorld.Normal;
                containingBlockToWorld = ConnectorUtils.RemoveScaleFactor(containingBlockToWorld, scaleFactor);
                var connectorPlacement = ConnectorLocalTransform.PreMultiplyBy(containingBlockToWorld);
                return connectorPlacement;
            }
        }

        public Matrix3d CachedWCS { get; set; }
        
        public System.Windows.Media.Color ConnectorColor { get; set; }
        
        #region business logic
        public double DistanceTo(Connector target)
        {
            // Only the translation parts of the two world placements are compared; orientation
            // does not affect the distance.
            var wcsPoint = new Point3d(WCS.Translation.X, WCS.Translation.Y, WCS.Translation.Z);
            var targetWcsPoint = new Point3d(target.WCS.Translation.X, target.WCS.Translation.Y, target.WCS.Translation.Z);
            return wcsPoint.DistanceTo(targetWcsPoint);
        }

        public void ConnectTo(Connector target, Matrix3d assetDynamicTransform, Matrix3d UCS, out Point3d snapPostion, out double snapAngle)
        {
            var thisConnectorPlacement = this;
            var targetPlacement = target.WCS;

            var sourcePlacement = thisConnectorPlacement.WCS;

            // Maps this connector's world frame onto the target's frame with X and Y negated and Z
            // kept, which turns the source a half turn about Z so the two connectors face each
            // other.
            var transform = Matrix3d.AlignCoordinateSystem(sourcePlacement.CoordinateSystem3d.Origin, sourcePlacement.CoordinateSystem3d.Xaxis, sourcePlacement.CoordinateSystem3d.Yaxis, sourcePlacement.CoordinateSystem3d.Zaxis,
                targetPlacement.CoordinateSystem3d.Origin, -targetPlacement.CoordinateSystem3d.Xaxis, -targetPlacement.CoordinateSystem3d.Yaxis, targetPlacement.CoordinateSystem3d.Zaxis);

            var startingTransform = ConnectorUtils.GetBlockTransformWithoutScale(thisConnectorPlacement.ContainingBlockRef);

            // The asset's current dynamic transform is removed from the unscaled containing block
            // transform before the alignment is applied, so the result is the block's placement
            // relative to the target rather than stacked on the drag offset.
            startingTransform = startingTransform.PreMultiplyBy(assetDynamicTransform.Inverse());
            var resultPlacementMatrix = startingTransform.PreMultiplyBy(transform);

            snapPostion = new Point3d(resultPlacementMatrix.Translation.X,
                                      resultPlacementMatrix.Translation.Y,
                                      resultPlacementMatrix.Translation.Z);

            var xAxis = new Vector3d(1, 0, 0);
            // The snapped block's X axis is expressed in the supplied UCS and measured against the
            // unit X axis about Z, so the angle is in UCS terms; for a result rotated a quarter
            // turn about Z in that UCS the angle is π/2.
            var xAxisTransformed = xAxis.TransformBy(resultPlacementMatrix.PreMultiplyBy(UCS.Inverse()));
            snapAngle = xAxis.GetAngleTo(xAxisTransformed, Vector3d.ZAxis);   
        }
        #endregion

        #region AutoCAD Transient API
        internal void Draw()
        {
            if (m_ConnectorTransient == null)
            {
                m_ConnectorTransient = new ConnectorTransient(this);
            }

            // Draw adds the transient on every call even when it already exists; the 128 and the
            // empty IntegerCollection pass through to TransientManager unchanged.
            TransientManager.CurrentTransientManager.AddTransient(m_ConnectorTransient, TransientDrawingMode.DirectTopmost, 128, new IntegerCollection());
        }

        internal void Update()
        {
            if (m_ConnectorTransient == null)
                return;

            // Does nothing before Draw; use it to repaint after the connector's state (selection,
            // hover) changes.
            TransientManager.CurrentTransientManager.UpdateTransient(m_ConnectorTransient, new IntegerCollection());
        }

        internal void Clear()
        {
            if (m_ConnectorTransient == null)
                return;

            // The transient is erased from the viewports before it is disposed, and the field is
            // reset so the next Draw builds a new one.
            TransientManager.CurrentTransientManager.EraseTransient(m_ConnectorTransient, new IntegerCollection());
            m_ConnectorTransient.Dispose();
            m_ConnectorTransient = null;
        }
        #endregion
    }
}
