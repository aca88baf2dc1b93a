using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.DwgUtils;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// Handles the interactive insertion of an asset instance.
    /// </summary>
    internal sealed class AssetInstanceImplementation
    {
        #region Private Members
        /// <summary>
        /// Identity means no base-point offset until the user picks one.
        /// </summary>
        private Matrix3d m_DynamicAssetTransform;
        #endregion

        #region Internal Properties
        internal Matrix3d AssetDynamicTransform
        {
            get { return m_DynamicAssetTransform; }
        }
        #endregion
        #region Constructor
        public AssetInstanceImplementation()
        {

            this.Initialize();
        }
        #endregion

        #region Private Methods
        /// <summary>
        ///   Initializes the object to default values.
        /// </summary>
        private void Initialize()
        {

            m_DynamicAssetTransform = Matrix3d.Identity;
        }

        #endregion

        #region Asset Instance Methods
        /// <summary>
        /// Invokes the Asset/Blockreference jig
        /// </summary>
        /// <param name="editor">Current editor object</param>
        /// <param name="blockDefinitionId">Definition of the asset that will be used with
        /// the block reference</param>
        /// <param name="isCancelled">flag if the jig process was cancelled</param>
        /// <returns>ObjectID of the created block reference</returns>
        internal ObjectId JigToInsertAsset(Database currentDatabase, Editor editor, ObjectId blockDefinitionId, ref bool isCancelled, Transaction transaction)
        {
            if (currentDatabase == null)
            {
                throw new System.ArgumentNullException("currentDatabase");
            }
            if (editor == null)
            {
                throw new System.ArgumentNullException("editor");
            }
            if (transaction == null)
            {
                throw new System.ArgumentNullException("transaction");
            }
            // ObjectId is a struct, so an empty id is caught with IsNull, not a null check.
            if (blockDefinitionId.IsNull)
            {
                throw new System.ArgumentNullException("blockDefinitionId");
            }
            // Create and add new BlockReference to BlockTable
            using (var asset = new BlockReference(Point3d.Origin, blockDefinitionId))
            {
                var assetId = AssetUtils.AddBlockReference(currentDatabase, asset, transaction);

                // Open Asset to jig
                JigAsset(editor, assetId, ref isCancelled, transaction);

                if (isCancelled)
                {
                    // On cancel the new reference is erased in the caller's transaction and a null
                    // id is returned.
                    asset.Erase();
                    assetId = ObjectId.Null;
                }
                return assetId;
            }
        }

        private void JigAsset(Editor editor, ObjectId blockReferenceId, ref bool isCancelled, Transaction transaction)
        {
            // Validate Input
            if (editor == null)
            {
                throw new System.ArgumentNullException("editor");
            }
            if (transaction == null)
            {
                throw new System.ArgumentNullException("transaction");
            }
            if (blockReferenceId.IsNull)
            {
                throw new System.ArgumentNullException("blockReferenceId");
            }
            var curDoc = editor.Document;
            // Set up jig
            var assetRef = (BlockReference)transaction.GetObject(blockReferenceId, OpenMode.ForRead);
            var currentUnitScaleFactor = new Scale3d(assetRef.UnitFactor);
            // Unit scaling is applied before dragging and again after the rotation reset, so the
            // asset matches the drawing's units in both stages.
            assetRef.ScaleFactors = currentUnitScaleFactor;
            var jig = new BlockRefJig(editor, assetRef, this);
            // Update jig with initial data
            jig.DoUpdate();
            jig.SetPromptCounter(0);
            // Run jig
            var jigResult = editor.Drag(jig);
            // A keyword result means the user asked for a new base point. This loop repeats until
            // the drag returns anything else.
            while (jigResult.Status == PromptStatus.Keyword)
            {
                // Clear graphics
                curDoc.TransactionManager.QueueForGraphicsFlush();

                //Get basepoint from the insertion point of the asset
                var position = assetRef.Position;
                var ppr = new PromptPointOptions(string.Format("\n{0}", Resources.AssetInstance_Message_Basepoint_Prompt))
                {
                    AllowArbitraryInput = false,
                    AllowNone = false
                };

                var baseResult = curDoc.Editor.GetPoint(ppr);

                // The inverted displacement shifts the jig's cursor point back by the base offset.
                // Asset at (10,0,0) and pick at (12,3,0) give (2,3,0), stored as a (-2,-3,0) move.
                if (baseResult.Status == PromptStatus.OK)
                {
                    // get the displacement between the asset and user point: inverse it to: get inverse transforms: 
                    // Calculate the reverse transform so we can undo any earlier displacement
                    var displace = Matrix3d.Displacement(editor.Ucs2Wcs(baseResult.Value) - position).Inverse();
                    //  this is then set to the Asset's Dynamic Transform so that it can be jigged relative to it
                    m_DynamicAssetTransform = displace;

                    // Make it invisible so we can see the new insertion point
                    assetRef.Visible = false;

                    // Clear graphics
                    curDoc.TransactionManager.QueueForGraphicsFlush();
                    // The asset has to stay hidden until this flush and redraw finish, or its old
                    // image stays on screen.
                    curDoc.TransactionManager.FlushGraphics();
                    editor.UpdateScreen();
                    // Set it back to visible for the next jig iteration
                    assetRef.Visible = true;

                    jig.DoUpdate();
                    // Each restart goes back to the position prompt before dragging again.
                    jig.SetPromptCounter(0);
                    // re-start the jig
                    jigResult = editor.Drag(jig);
                    continue;
                }

                //OK not pressed i.e. cancel pressed
                jig.ClearConnectors();
                // Invalidate the asset created.
                isCancelled = true;
                return;
            }

            // Don't need the connectors any more
            jig.ClearConnectors();

            // A snap to a connector already fixes the placement, so the rotation prompt is
            // skipped.
            if (jigResult.Status == PromptStatus.OK)
            {
                //If we've snapped to a connector, we don't need to
                // prompt for rotation
                if (jig.Snapped())
                {
                    isCancelled = false;
                    return;
                }

                // Prompt for the rotation
                jig.SetPromptCounter(1);

                // re-start the jig for rotation
                jigResult = editor.Drag(jig);
                if (jigResult.Status == PromptStatus.OK)
                {
                    // Undo any rotations and scale
                    assetRef.UpgradeOpen();
                    // Resetting by the inverse of the block transform clears the rotation, scale
                    // and position from the drag, so the transforms below start from the origin.
                    assetRef.TransformBy(assetRef.BlockTransform.Inverse());
                    // Re-apply scale
                    assetRef.ScaleFactors = currentUnitScaleFactor;

                    // Bring the asset back to its correct location by applying the
                    // inverse of the transform that was initially used
                    var initialBasePoint = editor.Wcs2Ucs(jig.GetInsertionPoint().TransformBy(m_DynamicAssetTransform));
                    // After the reset the block sits at the origin, so the base point taken as a
                    // vector is the full move to it.
                    var matBase = Matrix3d.Displacement(new Vector3d(initialBasePoint.X, initialBasePoint.Y, initialBasePoint.Z));
                    assetRef.TransformBy(matBase);

                    //Set the annotative text height with the default, in case it was changed during any prior session
                    AssetUtils.UpdateBlockAttribute(assetRef, AssetUtils.GetAnnotationTextHeightInDatabaseInsunits(assetRef.Database), null, null);

                    //Rotate the asset based on the rotation of the jig.
                    // demands a rotation per jig iteration's insertion point
                    Matrix3d matRRotate = Matrix3d.Rotation(jig.GetRotation(), editor.CurrentUserCoordinateSystem.CoordinateSystem3d.Zaxis, jig.GetInsertionPoint());
                    // Combining the rotation with the current UCS keeps the angle about the UCS Z
                    // axis through the insertion point, not the world axes.
                    assetRef.TransformBy(matRRotate.PostMultiplyBy(editor.CurrentUserCoordinateSystem));
                    isCancelled = false;
                    return;
                }
            }
            // Any non-OK result from either drag ends here, so every return path sets the cancel
            // flag.
            isCancelled = true;
        }
        #endregion
    }
}
