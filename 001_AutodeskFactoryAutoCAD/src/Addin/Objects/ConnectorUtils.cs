/*
 * Static helpers for locating asset blocks nested inside block references and for reading the
 * connector data stored on them. DigInBlocks walks block definitions recursively from a top
 * reference, stopping at each reference that carries a FAMILY_ID value, and records it together
 * with its stack of parent references and the accumulated parent transform. GetXData reads named
 * values first from the reference's own XData, when that is marked with FACT_ACAD_FACTORY_ASSET,
 * and otherwise from a non-anonymous block definition. GetConnectorsData turns the stored
 * CONNECTORS and FACT_CONNECTOR_COLORS values into matching lists of transforms and colours, and
 * the matrix helpers strip block scale or rescale translations by the drawing's units factor.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.Utils;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    public class ConnectorUtils
    {
        #region Private fields
        /// <summary>
        /// Colour given to any connector whose stored colour list is missing or shorter than its
        /// transform list.
        /// </summary>
        private static Color s_ConnectorDefaultColor = Color.FromRgb(0, 128, 0);
        #endregion // Private fields

        #region Dig in block
        public static Matrix3d GetBlockTransformWithoutScale(BlockReference blockRef)
        {
            // Only the X scale factor is divided out of all three axes, so the result has unit
            // axes only when the reference is scaled uniformly; a reference scaled 2 on every axis
            // comes back with axes of length 1.
            return RemoveScaleFactor(blockRef.BlockTransform, blockRef.ScaleFactors[0]);
        }

        public static Matrix3d RemoveScaleFactor(Matrix3d mat, double scale)
        {
            Vector3d newX = mat.CoordinateSystem3d.Xaxis;
            newX /= scale;

            // Set new y
            Vector3d newY = mat.CoordinateSystem3d.Yaxis;
            newY /= scale;

            // Set new z
            Vector3d newZ = mat.CoordinateSystem3d.Zaxis;
            newZ /= scale;

            // The origin is kept unchanged and only the axis vectors shrink, so translation is
            // unaffected by the removed scale; a scale of zero gives infinite axes.
            return Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                                                                  mat.CoordinateSystem3d.Origin, newX, newY, newZ);
        }


        /// <summary>
        /// Get the block reference stacks leading to each inner asset block, ending with the asset block itself
        /// </summary>
        /// <param name="topBlock">The top block of the nested/nesting asset structure.</param>
        /// <param name="trans">Transaction.</param>
        public static List<List<BlockReference>> GetInnerBlockStacks(BlockReference topBlock, Transaction trans)
        {
            var assetBlocksToParentTransformation = GetInnerAssetBlockReferences(topBlock, trans);

            // get destination positions
            List<List<BlockReference>> destPositions = new List<List<BlockReference>>();
            // Each stack is a new list: the parent references in order from the top block down,
            // then the asset reference itself. If topBlock is itself an asset block the only stack
            // is just [topBlock].
            foreach (var tup in assetBlocksToParentTransformation)
            {
                List<BlockReference> lst = tup.Item2;
                List<BlockReference> insert = new List<BlockReference>();
                insert.AddRange(lst);
                insert.Add(tup.Item1);
                destPositions.Add(insert);
            }

            return destPositions;
        }

        /// <summary>
        /// Get blockreferences of blocks which need to be inserted inside
        /// </summary>
        /// <param name="topBlock">The top block of the nested/nesting asset structure.</param>
        /// <param name="trans">Transaction.</param>
        /// <returns>The asset block references with their parent block stacks and parent transformations.</returns>
        public static List<Tuple<BlockReference, List<BlockReference>, Matrix3d>> GetInnerAssetBlockReferences(BlockReference topBlock, Transaction trans)
        {
            var assetBlocksToParentTransformation = new List<Tuple<BlockReference, List<BlockReference>, Matrix3d>>();
            var parentBlocks = new List<BlockReference>();
            
            // Starts at the top reference with identity, so every recorded transform is relative
            // to topBlock's parent space rather than to the world.
            DigInBlocks(topBlock, Matrix3d.Identity, parentBlocks, assetBlocksToParentTransformation, trans);
            return assetBlocksToParentTransformation;
        }

        private static void DigInBlocks(BlockReference currentBlock, Matrix3d parentTrans, List<BlockReference> parentBlockStack, List<Tuple<BlockReference, List<BlockReference>, Matrix3d>> assetBlocksToParentTransformation, Transaction trans)
        {
            // Check if this is an asset block.
            if (!String.IsNullOrEmpty(GetXData(currentBlock, "FAMILY_ID")))
            {
                assetBlocksToParentTransformation.Add(new Tuple<BlockReference, List<BlockReference>, Matrix3d>(currentBlock, parentBlockStack, parentTrans));
                return;
            }

            // The accumulated transform is parentTrans · BlockTransform, so a reference two levels
            // deep under topBlock receives topBlock's transform times the middle reference's
            // transform.
            var currTrans = currentBlock.BlockTransform.PreMultiplyBy(parentTrans);
            // A fresh list per level keeps sibling branches from sharing stacks; references found
            // under the same parent still share this one list, which GetInnerBlockStacks copies
            // before appending.
            List<BlockReference> currBlockStack = new List<BlockReference>();
            currBlockStack.AddRange(parentBlockStack);
            currBlockStack.Add(currentBlock);
            var blockTableRecord = (BlockTableRecord)trans.GetObject(currentBlock.BlockTableRecord, OpenMode.ForRead);
            foreach (ObjectId objId in blockTableRecord)
            {
                // Entities that are not block references are skipped; only nested references can
                // lead to assets.
                var blockRef = trans.GetObject(objId, OpenMode.ForRead) as BlockReference;
                if (blockRef == null)
                {
                    continue;
                }

                DigInBlocks(blockRef, currTrans, currBlockStack, assetBlocksToParentTransformation, trans);
            } 
        }
        #endregion // Dig in block

        public static Matrix3d ConvertToMatrix3d(Database database, double[] transformData)
        {
            // The caller's array is copied so it is not modified. Matrix3d takes 16 values in
            // row-major order, so indices 3, 7 and 11 are the X, Y and Z translation; only those
            // are divided by the units factor and rotation is left intact.
            var convertedData = new double[transformData.Length];
            Array.Copy(transformData, convertedData, transformData.Length);
            var scale = Autodesk.Factory.Common.Dwg.DatabaseUtilities.GetUnitsConversionFactor(database);
            convertedData[3] /= scale;
            convertedData[7] /= scale;
            convertedData[11] /= scale;
            return new Matrix3d(convertedData);
        }

        #region XData helper
        internal static string GetXData(BlockReference blockReference, string name)
        {
            // first look for the asset stuff in the block itself
            if (blockReference.XData != null && (string)Autodesk.Factory.AutoCAD.Core.DwgResources.XDataUtilities.GetNamedValueInXData(blockReference.XData, DxfCode.ExtendedDataAsciiString, "FACT_ACAD_FACTORY_ASSET") != string.Empty)
            {
                string val = (string)Autodesk.Factory.AutoCAD.Core.DwgResources.XDataUtilities.GetNamedValueInXData(blockReference.XData, DxfCode.ExtendedDataAsciiString, name);
                if (val != string.Empty)
                {
                    return val;
                }
            }

            // Opens the definition through ObjectId.GetObject, which uses the database's top
            // transaction, so callers must have one active.
            var def = (BlockTableRecord)blockReference.BlockTableRecord.GetObject( OpenMode.ForRead );
            // Anonymous definitions are skipped and the result is an empty string, so only the
            // reference's own XData can supply values for them.
            if (!def.IsAnonymous)
            {
                return (string)Autodesk.Factory.AutoCAD.Core.DwgResources.XDataUtilities.GetNamedValueInXData(def.XData, DxfCode.ExtendedDataAsciiString, name);
            }

            return string.Empty;
        }
        #endregion // XData helper

        #region Connectors internal conversions
        internal static ConnectorsData GetConnectorsData(BlockReference blockReference)
        {
            if (blockReference == null)
            { 
                return null;
            }

            var xDataStringRepresentation = GetXData(blockReference, "CONNECTORS");
            if (string.IsNullOrEmpty(xDataStringRepresentation))
            {
                return null;
            }

            // Each deserialised entry is passed to the Matrix3d constructor; colours are optional
            // and an empty array is used when none are stored.
            var deserialized = Autodesk.Factory.DwgUtils.AssetUtils.DeserializeConnectorsTransformation(xDataStringRepresentation);
            Color[] colors = new Color[] { };
            string colorsString = GetXData(blockReference, "FACT_CONNECTOR_COLORS");
            if (!string.IsNullOrEmpty(colorsString))
            {
                colors = SerializableUtil.DeserializeFromString<Color[]>(colorsString);
            }

            var connectorsData = new ConnectorsData();
            for (var i = 0; i < deserialized.Length; i++)
            {
                var transform = new Matrix3d(deserialized[i]);
                // Connector frames whose Z axis points more than 90 degrees away from world Z,
                // that is facing downward, are skipped.
                if (transform.CoordinateSystem3d.Zaxis.GetAngleTo(Vector3d.ZAxis) > (Math.PI / 2))
                {
                    continue;
                }

                // A transform within a 0.01 tolerance of one already kept counts as a duplicate
                // and is dropped, so the first occurrence wins.
                if (connectorsData.Transforms.Any(m => m.IsEqualTo(transform, new Tolerance(0.01, 0.01))))
                {
                    continue;
                }

                connectorsData.Transforms.Add(transform);
                // Colours are matched by the original index i, not the kept count: with three
                // transforms, two colours and the second transform skipped, the result holds
                // transforms 0 and 2 with colours[0] and the default colour.
                connectorsData.Colors.Add(colors.Count() > i ? colors[i] : s_ConnectorDefaultColor);
            }

            return connectorsData;
        }
        #endregion // Connectors internal conversions
    }
}
