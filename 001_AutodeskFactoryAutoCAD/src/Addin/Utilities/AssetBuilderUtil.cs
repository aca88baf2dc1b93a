using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Autodesk.Factory.Core.AssetPublish.Objects;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.AssetPublish.ViewModels;
using Autodesk.Factory.Core.Data.AssetService.Objects;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.FactoryApiCurrency.AssetLibrary;
using Autodesk.Factory.AssetLibrary;
using Autodesk.Factory.AssetLibrary.Objects.Public;
using Autodesk.Factory.Common.Dwg;
using Autodesk.Factory.Utils;
using Autodesk.Factory.AutoCAD.Addin.Ribbon;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Addin.Utilities
{
    public static class AssetBuilderUtil
    {
        public static String TranslatedFileDirectory
        {
            get
            {
                // A fixed folder under the user's temp path, shared by every call, so translated
                // and preprocessed drawings act as a cache between runs.
                return System.IO.Path.Combine(Path.GetTempPath(), "Factory Asset Builder Translated File");
            }
        }

        #region Associate 3D Model
        /// <summary>
        /// Get Extent of a block
        /// </summary>
        /// <param name="blkId"></param>
        /// <returns></returns>
        public static Extents3d GetBlockExtents(ObjectId blkId)
        {
            // Extents start as a single point at the origin, so the result always includes the
            // origin, even if the block's geometry lies far from it.
            Extents3d extents = new Extents3d(Point3d.Origin, Point3d.Origin);
            try
            {
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = blkId.Database.TransactionManager;
                using (Transaction trx = tm.StartTransaction())
                {
                    BlockTableRecord record = (BlockTableRecord)trx.GetObject(blkId,
                                                                Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    extents.AddBlockExtents(record);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                // This rethrows unchanged, so AutoCAD errors reach the caller exactly as if there
                // were no try block.
                throw;
            }

            return extents;
        }

        #region Transform
        /// <summary>
        /// Get the bottom center point of the extents
        /// </summary>
        /// <param name="extents">extents to find bottom center</param>
        /// <returns>Point3d</returns>
        public static Point3d GetExtentsBottomCenter(Extents3d extents)
        {
            // Example: a min of (0,0,0) and a max of (4,2,6) give a center of (2,1,3), and the
            // returned point is (2,1,0).
            Point3d modelExtCenter = new Point3d((extents.MinPoint.X + extents.MaxPoint.X) / 2.0,
                (extents.MinPoint.Y + extents.MaxPoint.Y) / 2.0,
                (extents.MinPoint.Z + extents.MaxPoint.Z) / 2.0);

            // Keeps the X and Y of the center but takes the lowest Z, so the point sits on the
            // floor of the box.
            return new Point3d(modelExtCenter.X, modelExtCenter.Y, extents.MinPoint.Z);
        }

        /// <summary>
        /// Transform the imported 3d model to asset block's extents
        /// </summary>
        /// <param name="doc">FactoryDocument</param>
        /// <param name="blockExtents">existing Block's extents</param>
        /// <param name="blkrefId">Import3D Model's ObjectId</param>
        /// <returns>Matrix3d</returns>
        public static Matrix3d Transform3dModel(Document doc, Extents3d blockExtents, ObjectId blkrefId)
        {
            //1. get full extents of the imported 3d model
            Extents3d model3dexts = GetImportedModelExtents(blkrefId);

            //2. Calculate the center point of imported 3d model at bottom;
            Point3d oriFrom = new Point3d((model3dexts.MinPoint.X + model3dexts.MaxPoint.X) / 2.0,
                (model3dexts.MinPoint.Y + model3dexts.MaxPoint.Y) / 2.0,
                (model3dexts.MinPoint.Z + model3dexts.MaxPoint.Z) / 2.0);
            // Same bottom-center rule as GetExtentsBottomCenter, applied to the imported model.
            Point3d origBottomCenter = new Point3d(oriFrom.X, oriFrom.Y, model3dexts.MinPoint.Z);

            //3. Calculate the center point of asset block at bottom
            Point3d blockExtBottomCenterPt = GetExtentsBottomCenter(blockExtents);

            //4. Calculate the transformation matrix
            Matrix3d transform =
                Matrix3d.AlignCoordinateSystem(origBottomCenter,
                Vector3d.XAxis,
                Vector3d.YAxis,
                Vector3d.ZAxis,
                blockExtBottomCenterPt,
                Vector3d.XAxis,
                Vector3d.YAxis,
                Vector3d.ZAxis);

            // The reference is moved in the drawing, and the same matrix is returned so callers
            // can record the applied offset.
            TransformBlockReference(doc, blkrefId, transform);

            return transform;
        }

        /// <summary>
        /// Transform a block reference
        /// </summary>
        /// <param name="doc">document</param>
        /// <param name="blkrefId">block reference's ObjectId</param>
        /// <param name="transform">Matrix3d which represents the transformation to apply</param>
        public static void TransformBlockReference(Document doc, ObjectId blkrefId, Matrix3d transform)
        {
            // A document lock is needed to write entities when the call may come from outside a
            // command.
            using (doc.LockDocument("TransformBlockReference"))
            {
                using (Transaction tx = doc.TransactionManager.StartTransaction())
                {
                    BlockReference entity = (BlockReference)tx.GetObject(blkrefId, OpenMode.ForRead);
                    if (entity != null)
                    {
                        // The entity is opened for read first and upgraded only when it is about
                        // to be changed.
                        entity.UpgradeOpen();
                        entity.TransformBy(transform);
                        // Commits only after the transform, so nothing changes when no reference
                        // is found.
                        tx.Commit();
                    }
                }
            }
        }
        #endregion Transform

        #region Import 3D Model
        /// <summary>
        /// Calculate Geometry Extents of specified block reference.
        /// </summary>
        /// <param name="blkrefId">block reference object id</param>
        /// <returns>3D Extents</returns>
        public static Extents3d GetImportedModelExtents(ObjectId blkrefId)
        {
            Extents3d extents = new Extents3d(Point3d.Origin, Point3d.Origin);

            using (Transaction tx = blkrefId.Database.TransactionManager.StartTransaction())
            {
                BlockReference blkrefEntity = (BlockReference)tx.GetObject(blkrefId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);

                // Holds each attribute's original visibility so it can be put back after the
                // measurement.
                Dictionary<ObjectId, bool> attrVisibleMap = new Dictionary<ObjectId, bool>();
                foreach (ObjectId attrRefId in blkrefEntity.AttributeCollection)
                {
                    // Attribute text is hidden before measuring, so it does not widen the extents
                    // used to fit the model.
                    AttributeReference attrref = attrRefId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as AttributeReference;

                    // store old value
                    attrVisibleMap.Add(attrRefId, attrref.Invisible);

                    // set invisible true temporarily
                    attrref.Invisible = true;
                }

                try
                {
                    // GeometricExtents can throw, for example when no geometry can be measured;
                    // best-fit extents are then used as a fallback.
                    extents = blkrefEntity.GeometricExtents;
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                    extents = blkrefEntity.GeometryExtentsBestFit();
                }

                // Restores every attribute to the visibility recorded above.
                foreach (ObjectId attrRefId in blkrefEntity.AttributeCollection)
                {
                    AttributeReference attrref = attrRefId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as AttributeReference;
                    // restore it
                    attrref.Invisible = attrVisibleMap[attrRefId];
                }
            }

            return extents;
        }

        /// <summary>
        /// Remove the associated 3d model block
        /// </summary>
        /// <param name="doc">document to submit uninstall</param>
        public static void RemoveImport3dModel(FactoryDocument doc)
        {
            // Nothing to remove when no imported block ids were recorded.
            if (doc.AssetBuilderContext == null || doc.AssetBuilderContext.Imported3DBlockIDs == null || doc.AssetBuilderContext.Imported3DBlockIDs.Count == 0)
            {
                return;
            }
            Document nativeDocument = doc.NativeDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = nativeDocument.Database;
            // Uses an open-close transaction, so erased objects are closed as the loop goes.
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                // Only block definitions recorded in Imported3DBlockIDs are touched; other blocks
                // in the table are left alone.
                foreach (ObjectId id in bt)
                {
                    if (doc.AssetBuilderContext.Imported3DBlockIDs.Contains(id))
                    {
                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                        // The references to a definition are erased before the definition itself,
                        // so the definition is no longer referenced when it is erased.
                        foreach (ObjectId blkref in btr.GetBlockReferenceIds(true, false))
                        {
                            // Skips ids that are already erased or invalid, so an id is never
                            // erased twice.
                            if (blkref.IsValid && !blkref.IsErased)
                            {
                                BlockReference bf = (BlockReference)tr.GetObject(blkref, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                                bf.Erase();
                            }
                        }
                        btr.Erase();
                    }
                }
                // The recorded ids are cleared in the same pass, so a second call finds an empty
                // list and returns early.
                doc.AssetBuilderContext.Imported3DBlockIDs.Clear();
                tr.Commit();
            }
        }
        #endregion Import 3D Model

        #region Import 3D Model Transformation Matrix

        /// <summary>
        /// Get Block Reference's Transformation
        /// </summary>
        /// <param name="blkrefId">object id of a block reference</param>
        /// <returns>Matrix3d</returns>
        public static Matrix3d GetBlockReferenceTransform(ObjectId blkrefId)
        {
            // Rejects null, erased or invalid ids before any transaction is opened.
            if (blkrefId.IsNull || blkrefId.IsErased || !blkrefId.IsValid)
            {
                throw new ArgumentException("GetBlockReferenceTransform");
            }

            using (Transaction tr = blkrefId.Database.TransactionManager.StartTransaction())
            {
                BlockReference blkref = (BlockReference)tr.GetObject(blkrefId, OpenMode.ForRead);
                // Returns the reference's full placement: scale, rotation and insertion point.
                return blkref.BlockTransform;
            }
        }

        /// <summary>
        /// calculate Matrix array
        /// </summary>
        /// <param name="transform">block's transform</param>
        /// <param name="unitsConversion">factor applied to the origin</param>
        /// <returns>double[] which represents a Matrix3d</returns>
        public static Double[] GetMatrixArray(Matrix3d transform, Double unitsConversion)
        {
            // Uniform scale of the transform. It is divided out below, so the stored matrix keeps
            // only rotation and translation.
            double transScale = transform.GetScale();

            CoordinateSystem3d transCoordSys = transform.CoordinateSystem3d;

            Point3d transOri = transCoordSys.Origin;

            Point3d zeroOrigin = new Point3d(0.0, 0.0, 0.0);
            // Pre-multiplying by a scaling of 1/scale cancels the transform's scale. Example: with
            // a scale of 2, the factor is 0.5 and the axes become unit length.
            Matrix3d opScaleMatrix = Matrix3d.Scaling(1.0 / transScale, zeroOrigin);

            Matrix3d resMatrix = opScaleMatrix.PostMultiplyBy(transform);

            // ToArray is row-major, so elements 3, 7 and 11 are the translation column.
            double[] resArray = resMatrix.ToArray();

            // Only the translation is converted between units, because the rotation part has no
            // length unit. Example: origin (10,0,0) with factor 2.54 gives (25.4,0,0).
            Point3d scaledOrigin = transOri.MultiplyBy(unitsConversion);

            resArray[3] = scaledOrigin.X;
            resArray[7] = scaledOrigin.Y;
            resArray[11] = scaledOrigin.Z;

            return resArray;
        }

        /// <summary>
        /// Get the transformation of imported 3 model in asset block definition coordination
        /// </summary>
        /// <param name="beforeTr">transformation before</param>
        /// <param name="afterTr">transformation after</param>
        /// <returns>Matrix3d</returns>
        public static Matrix3d GetImport3DModelOrientation(Matrix3d beforeTr, Matrix3d afterTr)
        {
            CoordinateSystem3d beforeCs = beforeTr.CoordinateSystem3d;
            CoordinateSystem3d afterCs = afterTr.CoordinateSystem3d;
            // Builds the matrix that carries the model's original frame to its current frame.
            Matrix3d orientation = Matrix3d.AlignCoordinateSystem(beforeCs.Origin, beforeCs.Xaxis, beforeCs.Yaxis, beforeCs.Zaxis,
                                                                   afterCs.Origin, afterCs.Xaxis, afterCs.Yaxis, afterCs.Zaxis);
            // The inverse maps the current frame back to the original, giving the model's
            // placement relative to where it was first inserted.
            return orientation.Inverse();
        }

        /// <summary>
        /// Whether the representation can be imported as 3d model \ associate 3d
        /// </summary>
        /// <param name="factDoc">document to check</param>
        /// <returns>bool</returns>
        public static bool IsImport3DModelValid(FactoryDocument factDoc)
        {
            if (factDoc == null || factDoc.AssetBuilderContext == null)
            {
                return false;
            }
            // Only a live, non-erased id counts as an imported model.
            if (!factDoc.AssetBuilderContext.Import3DModelID.IsNull &&
                !factDoc.AssetBuilderContext.Import3DModelID.IsErased &&
                factDoc.AssetBuilderContext.Import3DModelID.IsValid)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the latest Transformation from the 3d model to the asset block def coordinate system
        /// </summary>
        /// <param name="doc">FactoryDocument of the current asset block definition</param>
        /// <returns>Matrix3d</returns>
        public static Matrix3d GetImport3DModelPivotTransform(FactoryDocument doc)
        {
            if (doc == null || doc.AssetBuilderContext == null)
            {
                return Matrix3d.Identity;
            }

            // With no valid imported model, identity is returned, meaning no pivot offset.
            if (!IsImport3DModelValid(doc))
            {
                return Matrix3d.Identity;
            }

            Matrix3d currTransform = GetBlockReferenceTransform(doc.AssetBuilderContext.Import3DModelID);

            // The original transform is the one recorded when the model was inserted; the current
            // one includes any later user move or rotation.
            Matrix3d transform = GetImport3DModelOrientation(doc.AssetBuilderContext.Import3DModelOriginalTransform, currTransform);

            // The translation is converted with the database's units factor before it is stored.
            double unitsConversion = DatabaseUtilities.GetUnitsConversionFactor(doc.NativeDocument.Database);

            return new Matrix3d(GetMatrixArray(transform, unitsConversion));
        }

        /// <summary>
        /// Set the transform matrix between the asset block def coordinate system to the associated model's;
        /// </summary>
        /// <param name="doc"></param>
        public static void SetImport3DModelPivotTransform(FactoryDocument doc)
        {
            if (doc == null || doc.AssetBuilderContext == null)
            {
                return;
            }

            // Overwrites the stored pivot with one freshly computed from the model's current
            // position.
            doc.AssetBuilderContext.Associated3DModelPivotTransform = GetImport3DModelPivotTransform(doc);
        }

        /// <summary>
        /// Calculate the transform between imported 3d model block reference to its pivot point.
        /// </summary>
        /// <param name="doc">Asset Block Def as current document</param>
        /// <returns>Matrix3d transform from import3d model block to its pivot point</returns>
        public static Matrix3d GetImport3DModelTransform(FactoryDocument doc)
        {
            // Identity is treated as "no pivot stored", so identity is returned for it without
            // conversion.
            if (doc.AssetBuilderContext.Associated3DModelPivotTransform != Matrix3d.Identity)
            {
                // The inverse turns the stored pivot, which maps the model to the block, into the
                // opposite direction.
                Matrix3d transform = doc.AssetBuilderContext.Associated3DModelPivotTransform.Inverse();

                // The translation of the inverse is converted from centimeters into the drawing's
                // insertion units.
                double unitsConversion = DatabaseUtilities.GetCMToInsunitsConversionFactor(doc.NativeDocument.Database);

                return new Matrix3d(GetMatrixArray(transform, unitsConversion));
            }
            return Matrix3d.Identity;
        }

        #endregion Import 3D Model Transformation Matrix

        #region Associate 3D Model Implementation

        public static void CopyFile(string sourceFilePath, string destinationFilePath)
        {
            // The destination folder is created even when the copy is skipped later.
            String directoryName = Path.GetDirectoryName(destinationFilePath);
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
            if (!File.Exists(sourceFilePath))
            {
                return;
            }
            // A case-insensitive path match means source and target are the same file, so no copy
            // is made.
            if (String.Compare(sourceFilePath, destinationFilePath, true) == 0)
            {
                return;
            }
            // Overwrites an existing destination file.
            File.Copy(sourceFilePath, destinationFilePath, true);
        }

        /// <summary>
        /// Translate other forms files to DWG
        /// </summary>
        /// <param name="othersFilePath"></param>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public static bool CreateDWGFromOthersFormats(String othersFilePath, String dwgFilePath)
        {
            if (String.IsNullOrEmpty(othersFilePath) || !File.Exists(othersFilePath)) return false;

            // An existing target is reused as it is, without translating again, so a stale file is
            // never refreshed here.
            if (File.Exists(dwgFilePath))
            {
                return true;
            }

            String directoryName = Path.GetDirectoryName(dwgFilePath);

            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            FileInfo fileInfo = new System.IO.FileInfo(othersFilePath);
            // The source is checked a second time before its folder is used as the working
            // directory.
            if (!fileInfo.Exists) { return false; }

            // Both paths are quoted so spaces in folder names survive the command line.
            string arguments = String.Format(CultureInfo.CurrentCulture, "-i \"{0}\" -o \"{1}\"", othersFilePath, dwgFilePath);
            string workingDirectory = fileInfo.DirectoryName;

            // Runs the external translator and waits for it; whether it succeeded is judged only
            // by whether the output file appears.
            ACADAssetPublishUtils.SpawnProcess(ACADAssetPublishUtils.AcTranslatorsExecutable, arguments, workingDirectory, false, true, false, null);

            return File.Exists(dwgFilePath);
        }

        /// <summary>
        /// Assets received from various vendors may be generated using the design of nested blocks.
        /// In such cases, a block reference defined in a parent block definition contains inner block reference (sets of entities).
        /// 
        /// These additional wrapping blocks can lead to incorrect mapping of a geometry to its bottom extents and skew reference point.
        /// 
        /// Approach is as below,
        ///   If the model space of the source dwg holds a single block reference, the drawing is saved as it is.
        ///   Otherwise the model space entities are copied into a new block definition, which carries the common block unit if there is one,
        ///   and are replaced by a single reference to that block.
        /// </summary>
        /// <param name="sourceDWG"></param>
        /// <param name="targetDWG"></param>
        /// <returns></returns>
        public static void PreProcessTranslatedDWG(string sourceDWG, string targetDWG)
        {
            // Does nothing when the source is missing or the target already exists, so the target
            // acts as a cached result.
            if (!File.Exists(sourceDWG)) { return; }
            if (File.Exists(targetDWG))
            {
                return;
            }

            using (Autodesk.AutoCAD.DatabaseServices.Database db = new Autodesk.AutoCAD.DatabaseServices.Database(false, true))
            {
                // The source is opened read-only and shared; the changes are saved to the target,
                // never back to the source.
                db.ReadDwgFile(sourceDWG, Autodesk.AutoCAD.DatabaseServices.FileOpenMode.OpenForReadAndAllShare, true, null);
                ObjectIdCollection ents = new ObjectIdCollection();
                ObjectId editBlockId = ObjectId.Null;
                bool bSaveMode = false;
                using (Transaction trx = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)trx.GetObject(db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false);
                    BlockTableRecord btr = (BlockTableRecord)trx.GetObject(bt[BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    int n = 0;
                    UnitsValue? iUnit = null;
                    bool bOneUnit = true;
                    // Walks model space counting every entity except attribute references.
                    foreach (ObjectId entId in btr)
                    {
                        Entity ent = (Entity)trx.GetObject(entId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        if (ent is AttributeReference) { continue; }
                        n++;
                        ents.Add(entId);
                        BlockReference br = ent as BlockReference;
                        // bSaveMode ends up true only when the first and only counted entity is a
                        // block reference; any later entity sets it back to false.
                        if (br != null && n == 1)
                        {
                            bSaveMode = true;
                        }
                        else
                        {
                            bSaveMode = false;
                        }

                        // A common unit is kept only while every block reference has the same
                        // BlockUnit; a mismatch drops it for good.
                        if (br != null && bOneUnit)
                        {
                            if (iUnit == null)
                            { iUnit = br.BlockUnit; }
                            else if (iUnit.Value != br.BlockUnit)
                            {
                                bOneUnit = false; iUnit = null;
                            }
                        }
                    }

                    // When model space is not a single block reference, everything is wrapped into
                    // one new block so the model can be placed as one unit.
                    if (!bSaveMode)
                    {
                        // A GUID is appended, so the new block name does not clash with existing
                        // names.
                        string name = String.Format(
                        CultureInfo.CurrentCulture,
                        "{0}", System.IO.Path.GetFileNameWithoutExtension(targetDWG) + System.Guid.NewGuid().ToString());
                        if (!bt.Has(name))
                        {
                            bt.UpgradeOpen();
                            BlockTableRecord modelBtr = new BlockTableRecord();
                            // The wrapper block takes the shared unit only when all references
                            // agreed; otherwise its units stay at the default.
                            if (iUnit != null)
                            {
                                modelBtr.Units = iUnit.Value;
                            }
                            modelBtr.Name = name;
                            bt.Add(modelBtr);
                            trx.AddNewlyCreatedDBObject(modelBtr, true);
                        }
                        editBlockId = bt[name];
                        IdMapping mapping = new IdMapping();
                        // Copies the collected entities into the new block; the originals stay in
                        // model space until the loop below.
                        db.DeepCloneObjects(ents, editBlockId, mapping, false);

                        btr = (BlockTableRecord)trx.GetObject(bt[BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                        foreach (ObjectId id in btr)
                        {
                            Entity ent = (Entity)trx.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite, false, true);
                            if (ent == null) { continue; }
                            if (ent.IsErased) { continue; }
                            // Entities on erased layers are left in model space, not erased.
                            if (ent.LayerId.IsValid)
                            {
                                LayerTableRecord layerTableRecord = (LayerTableRecord)trx.GetObject(ent.LayerId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                if (layerTableRecord.IsErased)
                                {
                                    continue;
                                }
                            }
                            // Erases the originals that now live inside the wrapper block.
                            ent.Erase(true);
                        }

                        // The single reference is placed at the origin, so the geometry keeps its
                        // original coordinates.
                        BlockReference referenceOfEditBlock = new BlockReference(new Point3d(0.0, 0.0, 0.0), editBlockId);
                        btr.AppendEntity(referenceOfEditBlock);
                        trx.AddNewlyCreatedDBObject(referenceOfEditBlock, true);

                        // Only this branch commits. In the single-reference case the drawing is
                        // saved exactly as it was read.
                        trx.Commit();
                    }
                }
                // Saved in the current DWG format whether or not anything was changed.
                db.SaveAs(targetDWG, DwgVersion.Current);
            }

            return;
        }

        /// <summary>
        /// Save Imported3DModel block's AcDbBlockTableRecord to a DWG file
        /// </summary>
        /// <param name="editBlockId">current block's ObjectId</param>
        /// <param name="import3DModelId">Import3DModel block's ObjectId</param>
        /// <param name="targetDWG">target DWG file</param>
        /// <returns>bool</returns>
        public static bool SaveImport3DToDWG(ObjectId editBlockId, ObjectId import3DModelId, String targetDWG)
        {
            if (import3DModelId.IsNull || import3DModelId.IsErased || !import3DModelId.IsValid)
            {
                return false;
            }

            if (editBlockId.IsNull || editBlockId.IsErased || !editBlockId.IsValid)
            {
                return false;
            }

            // Use use the unit of currtent asset block definition if it has one;
            // Or use the unit of document(where our addin provides) it's located
            Autodesk.AutoCAD.DatabaseServices.Database editDb = editBlockId.Database;
            // Falls back to the drawing's insertion units when the block definition has no units
            // of its own.
            UnitsValue tempUnit = editDb.Insunits;
            UnitsValue currentUnit = UnitsValue.Undefined;
            using (Transaction tr = editDb.TransactionManager.StartTransaction())
            {
                BlockTableRecord edtBtr = (BlockTableRecord)tr.GetObject(editBlockId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false);
                if (edtBtr == null)
                {
                    return false;
                }
                currentUnit = edtBtr.Units;
            }
            // Example: a block with units Undefined in a drawing set to millimeters gives
            // millimeters.
            UnitsValue originalUnit = currentUnit != UnitsValue.Undefined ? currentUnit : tempUnit;

            using (Autodesk.AutoCAD.DatabaseServices.Database db = new Autodesk.AutoCAD.DatabaseServices.Database(true, true))
            {
                // The new drawing's units and measurement system follow the chosen unit, so the
                // copied model keeps its real size.
                db.Insunits = originalUnit;
                db.Measurement = ACADAssetPublishUtils.MeasurementFromUnits(originalUnit);
                ObjectIdCollection modelIds = new ObjectIdCollection();
                modelIds.Add(import3DModelId);
                IdMapping mapping = new IdMapping();
                // Replace makes symbol records in the new drawing, such as layers, be overwritten
                // by the copied ones.
                editDb.WblockCloneObjects(modelIds, db.CurrentSpaceId, mapping, DuplicateRecordCloning.Replace, false);
                if (mapping.Contains(import3DModelId))
                {
                    ObjectId clonedImport3DModelId = mapping[import3DModelId].Value;
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        BlockReference ndEnt = (BlockReference)tr.GetObject(clonedImport3DModelId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite, false);
                    }
                }
                db.SaveAs(targetDWG, DwgVersion.Current);
            }

            return File.Exists(targetDWG);
        }

        /// <summary>
        /// Get unit of the current block definition
        /// </summary>
        /// <param name="editBlockId">editing block's id</param>
        /// <returns>unit of the current block definition, UnitsValue.Undefined means not defined.</returns>
        private static UnitsValue GetBlockUnitsValue(ObjectId editBlockId)
        {
            // Throws for an unusable id instead of returning Undefined.
            if (editBlockId.IsNull || editBlockId.IsErased || !editBlockId.IsValid)
            {
                throw new ArgumentException("GetBlockUnitsValue");
            }

            UnitsValue returnUnit = UnitsValue.Undefined;
            // Use use the unit of currtent asset block definition if it has one;
            // Or use the unit of document(where our addin provides) it's located

            Autodesk.AutoCAD.DatabaseServices.Database editDb = editBlockId.Database;
            if (editDb == null)
            {
                return returnUnit;
            }
            UnitsValue tempUnit = editDb.Insunits;
            UnitsValue currentUnit = UnitsValue.Undefined;
            using (Transaction tr = editDb.TransactionManager.StartTransaction())
            {
                BlockTableRecord edtBtr = (BlockTableRecord)tr.GetObject(editBlockId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false);
                if (edtBtr == null)
                {
                    return returnUnit;
                }
                currentUnit = edtBtr.Units;
            }
            // The block's own units win; the drawing's insertion units are used only when the
            // block's units are Undefined.
            returnUnit = currentUnit != UnitsValue.Undefined ? currentUnit : tempUnit;
            return returnUnit;
        }

        /// <summary>
        /// Save 3d model to DWG.
        /// 
        /// Process is as below,
        /// 1.) Copy non-DWG file, e.g. NWD, RVT, PAT:
        ///   Call AcTranslators.exe to convert to DWG file and save it to our magic directory.
        ///   Check if the converted DWG has residue objects. If it has them, copy valid entities to a new DWG file and save it to our manic directory.
        /// 2.) Copy DWG file
        ///   Just copy the dwg file to our manic directory.
        /// 3.) Copy following block from the temporary dwg file to the final target dwg file.
        /// </summary>
        /// <param name="editBlockId"></param>
        /// <param name="associate3dFilePath"></param>
        /// <param name="targetDWG"></param>
        /// <returns></returns>
        public static bool SaveAssociate3DToDWG(ObjectId editBlockId, String associate3dFilePath, String targetDWG)
        {
            // Both arguments are checked up front; a bad id or a missing file throws rather than
            // returning false.
            if (editBlockId.IsNull || editBlockId.IsErased || !editBlockId.IsValid)
            {
                throw new ArgumentException("SaveAssociate3DToDWG");
            }
            if (String.IsNullOrEmpty(associate3dFilePath) || !File.Exists(associate3dFilePath))
            {
                throw new ArgumentException("SaveAssociate3DToDWG");
            }

            String directlyTranlatedDWG = string.Empty, processedDWG = string.Empty;
            // Translation yields two paths: the direct translation and the preprocessed copy that
            // is then loaded.
            bool bRet = TranslateOtherFilesToDWG(associate3dFilePath, ref directlyTranlatedDWG, ref processedDWG);

            if (!bRet)
            {
                // Returns false when either translated file could not be produced.
                return bRet;
            }

            UnitsValue currentUnit = GetBlockUnitsValue(editBlockId);

            // Use use the unit of currtent asset block definition if it has one;
            // Or use the unit of document(where our addin provides) it's located

            using (Autodesk.AutoCAD.DatabaseServices.Database db = new Autodesk.AutoCAD.DatabaseServices.Database(true, true))
            {
                // The output drawing takes the edited block's units, so LoadTranslatedDWG can
                // rescale the model into them.
                db.Insunits = currentUnit;
                db.Measurement = ACADAssetPublishUtils.MeasurementFromUnits(currentUnit);
                IdMapping mapping = null;
                // The returned reference id and the mapping are not used here; only the saved file
                // matters.
                LoadTranslatedDWG(editBlockId, processedDWG, db, ref mapping);
                db.SaveAs(targetDWG, DwgVersion.Current);
            }

            return File.Exists(targetDWG);
        }

        /// <summary>
        /// Translate other formats files to DWG
        /// </summary>
        /// <param name="strSourceFile">associate 3d file</param>
        /// <param name="strDirectlyTranlatedDWG">translated temp dwg file</param>
        /// <param name="strProcessedDWG">translated processed dwg file</param>
        /// <returns></returns>
        public static bool TranslateOtherFilesToDWG(string strSourceFile, ref string strDirectlyTranlatedDWG, ref string strProcessedDWG)
        {
            if (String.IsNullOrEmpty(strSourceFile) || !File.Exists(strSourceFile))
            {
                return false;
            }
            // Both outputs are cleared first, so on a later failure they are never left holding
            // values from an earlier call.
            strDirectlyTranlatedDWG = String.Empty;
            strProcessedDWG = String.Empty;

            string extFile = Path.GetExtension(strSourceFile);
            string fileNameWithoutExt = Path.GetFileNameWithoutExtension(strSourceFile);
            // The CRC of the source is part of the name, so a changed source gets a new cache file
            // instead of reusing an old translation.
            strDirectlyTranlatedDWG = Path.Combine(TranslatedFileDirectory, fileNameWithoutExt + "_" + CrcUtil.CalcCrc(strSourceFile) + extFile);
            // Extensions are compared case-insensitively, so ".DWG" also takes the copy path.
            if (String.Compare(".dwg", extFile, true) == 0)
            {
                strDirectlyTranlatedDWG = Path.Combine(TranslatedFileDirectory, fileNameWithoutExt + "_" + CrcUtil.CalcCrc(strSourceFile) + extFile);
                strProcessedDWG = Path.Combine(TranslatedFileDirectory, Path.GetFileNameWithoutExtension(strDirectlyTranlatedDWG) + "_Preprocessed" + extFile);
                // A DWG needs no translation and is only copied into the cache folder.
                CopyFile(strSourceFile, strDirectlyTranlatedDWG);
            }
            else
            {
                strDirectlyTranlatedDWG = Path.Combine(TranslatedFileDirectory, fileNameWithoutExt + "_" + CrcUtil.CalcCrc(strSourceFile) + ".dwg");
                // Example: a source "pump.rvt" with CRC value c gives "pump_c.dwg" and
                // "pump_c_Preprocessed.dwg".
                strProcessedDWG = Path.Combine(TranslatedFileDirectory, Path.GetFileNameWithoutExtension(strDirectlyTranlatedDWG) + "_Preprocessed.dwg");
                CreateDWGFromOthersFormats(strSourceFile, strDirectlyTranlatedDWG);
            }
            // Preprocessing skips its work when the preprocessed file already exists.
            PreProcessTranslatedDWG(strDirectlyTranlatedDWG, strProcessedDWG);

            // Success requires both files, since the preprocessed one is what gets loaded.
            if(File.Exists(strDirectlyTranlatedDWG) && File.Exists(strProcessedDWG))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Load Asset model block from translated DWG file to the current document
        /// </summary>
        /// <param name="translatedDWGFile"></param>
        /// <param name="currentDatabase"></param>
        /// <returns>BlockReference ObjectId</returns>
        public static ObjectId LoadTranslatedDWG(ObjectId editBlockId, String translatedDWGFile, Autodesk.AutoCAD.DatabaseServices.Database currentDatabase, ref IdMapping mapping)
        {
            // Throws, rather than returning a null id, when the block id or the file is unusable.
            if (editBlockId.IsNull || editBlockId.IsErased || !editBlockId.IsValid || !File.Exists(translatedDWGFile))
            {
                throw new ArgumentException("LoadTranslatedDWG");
            }
            ObjectId blkref = ObjectId.Null;

            UnitsValue currentUnit = GetBlockUnitsValue(editBlockId);

            using (Transaction tr1 = currentDatabase.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr1.GetObject(currentDatabase.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false);
                BlockTableRecord bs = (BlockTableRecord)tr1.GetObject((bt)[BlockTableRecord.ModelSpace],Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                UnitsValue translatedUnit = UnitsValue.Undefined;
                // A new mapping is always assigned, so the caller's ref argument is replaced even
                // if nothing is copied.
                mapping = new IdMapping();

                ObjectIdCollection idCollection = new ObjectIdCollection();
                RXClass brClass = RXObject.GetClass(typeof(BlockReference));

                using (Autodesk.AutoCAD.DatabaseServices.Database sourceDb = new Autodesk.AutoCAD.DatabaseServices.Database(false, true))
                {
                    sourceDb.ReadDwgFile(translatedDWGFile, Autodesk.AutoCAD.DatabaseServices.FileOpenMode.OpenForReadAndAllShare, true, null);
                    // The source drawing's insertion units are the starting guess for the model's
                    // unit.
                    translatedUnit = sourceDb.Insunits;
                    
                    using (Transaction tr2 = sourceDb.TransactionManager.StartTransaction())
                    {
                        BlockTable sourceBt = (BlockTable)tr2.GetObject(sourceDb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false);
                
                        foreach (ObjectId id in (BlockTableRecord)tr2.GetObject(sourceBt[BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead))
                        {
                            // Only live ids are counted, so the single-entity check below ignores
                            // erased objects.
                            if (!id.IsNull
                                && !id.IsErased
                                && id.IsValid)
                            {
                                idCollection.Add(id);
                            }
                        }
                    }

                    // Only a drawing whose model space holds exactly one entity is copied in;
                    // otherwise blkref stays null and nothing is loaded.
                    if (idCollection.Count == 1)
                    {
                        bs.UpgradeOpen();

                        // transfer entities from source database tp destination database
                        sourceDb.WblockCloneObjects(idCollection, currentDatabase.CurrentSpaceId, mapping, DuplicateRecordCloning.MangleName, false);
                        blkref = mapping[idCollection[0]].Value;
                    }

                    // Obtain expected unit of the block reference
                    if (!blkref.IsNull
                        && !blkref.IsErased
                        && blkref.IsValid
                        && blkref.ObjectClass==brClass)
                    {
                        // The translated DWG contains only one assocaited model and it's not erased.
                        BlockReference associatedRef = (BlockReference)tr1.GetObject(blkref, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false);
                        // A reference's own BlockUnit overrides the drawing's insertion units when
                        // it is defined.
                        if (associatedRef.BlockUnit != UnitsValue.Undefined)
                        {
                            translatedUnit = associatedRef.BlockUnit;
                        }
                    }
                }

                // Rescale the Block Reference
                if(
                    (!blkref.IsNull
                    && !blkref.IsErased
                    && blkref.IsValid
                    && blkref.ObjectClass==brClass)
                    &&translatedUnit!=currentUnit)
                {
                    BlockReference associatedRef = (BlockReference)tr1.GetObject(blkref, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite, false);
                    double factor = UnitsConverter.GetConversionFactor(translatedUnit, currentUnit);
                    // Sets a uniform scale that replaces any scale the reference already had.
                    // Example: inches to millimeters gives 25.4 on every axis.
                    associatedRef.ScaleFactors = new Scale3d(factor);
                }
                // Committed even when nothing was copied, which then leaves the drawing unchanged.
                tr1.Commit();
            }

            return blkref;
        }

        /// <summary>
        /// Cache the generated Blocks created by associate3d command
        /// </summary>
        /// <param name="assetBuilderContext">context</param>
        /// <param name="importedEntityMapping">mapping of saved DWG file to the currrent document</param>
        public static void CacheImported3DBlocks(AssetBuilderContext assetBuilderContext, IdMapping importedEntityMapping)
        {
            if (assetBuilderContext == null)
            {
                return;
            }

            RXClass rxc = RXObject.GetClass(typeof(BlockTableRecord));

            foreach (IdPair idPair in importedEntityMapping)
            {
                // Only objects actually copied in are considered; mapped but uncloned records,
                // such as existing symbols, are skipped.
                if (idPair.IsCloned)
                {
                    // Only block definitions are recorded, so RemoveImport3dModel can later find
                    // and erase them.
                    if (idPair.Value.ObjectClass == rxc)
                    {
                        assetBuilderContext.Imported3DBlockIDs.Add(idPair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// When the Imported 3D model node is deleted,
        /// to clear the 
        /// 1) SelectedBlockID,
        /// 2) Associated3DModelPath 
        /// 3) Import3DModelID
        /// 4) Import3DModelOriginalTransform 
        /// 5) IMPORTED3DIODS
        /// </summary>
        /// <param name="doc"></param>
        public static void OnImport3DModelDeleted(FactoryDocument doc)
        {
            if (doc == null || doc.AssetBuilderContext == null)
            {
                return;
            }

            // These two values are saved because Reset clears them and they must survive the
            // model's deletion.
            String absPath = doc.AssetBuilderContext.Associated3DModelPath;
            bool flag = doc.AssetBuilderContext.IsUnderAssetBuilderEnvironment;
            // Reset clears the rest of the context, including the model id and its original
            // transform.
            doc.AssetBuilderContext.Reset();

            doc.AssetBuilderContext.IsUnderAssetBuilderEnvironment = flag;
            doc.AssetBuilderContext.Associated3DModelPath = absPath;

            // The ribbon is refreshed so commands that depend on an imported model update their
            // state.
            RibbonUtil.UpdateRibbons();
        }

        /// <summary>
        /// Whether the document is in AssetBuilder environment
        /// </summary>
        /// <param name="factDocument">FactoryDocument</param>
        /// <returns>bool</returns>
        public static bool IsInAssetBuilderEnvironment(FactoryDocument factDocument)
        {
            if (factDocument == null || factDocument.AssetBuilderContext == null
                || !(factDocument.AssetBuilderContext.IsUnderAssetBuilderEnvironment))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Whether the document is in AssetBuilder environment
        /// </summary>
        /// <param name="doc">AutoCAD Document</param>
        /// <returns>bool</returns>
        public static bool IsInAssetBuilderEnvironment(Document doc)
        {
            if (doc == null)
            {
                return false;
            }

            // Returns false when the document has no factory document.
            return IsInAssetBuilderEnvironment(FactoryDocument.Find(doc));
        }

        /// <summary>
        /// To read associate 3d model from the current dwg file.
        /// </summary>
        /// <param name="doc">FactoryDocument where the associate blocks lie.</param>
        /// <param name="bResetAssetBuilderContext">
        /// If the current dwg doesn't have any asset blocks, if true, AssetBuilderContext will be reset to initial state; 
        /// if false, AssetBuilderContext will not be changed. 
        /// </param>
        public static void ReadAssociate3DModelInformation(FactoryDocument doc, bool bResetAssetBuilderContext = false)
        {
            // Without a selected block there is no asset data to read, and the context is left
            // unchanged.
            if (doc.AssetBuilderContext == null || doc.AssetBuilderContext.SelectedBlockID == ObjectId.Null)
            {
                return;
            }
            ACADAssetData asd = ACADAssetPublishUtils.GetAssetDataFromBlockId(doc.AssetBuilderContext.SelectedBlockID, true);
            if (asd != null)
            {
                doc.AssetBuilderContext.Associated3DModelPath = asd.Associate3DPath;
                // The stored pivot is converted from the asset data's location form back to a
                // matrix.
                doc.AssetBuilderContext.Associated3DModelPivotTransform = MatrixUtil.ConvertFromComponentLocationToMatrix3d(asd.Associated3DModelPivotTransform);
                doc.AssetBuilderContext.TranslatedDWGPathForAssociate3D = asd.TranslatedDWGPathForAssociate3D;
                doc.AssetBuilderContext.KeepOriginal3D = asd.KeepOriginal3D;
                // The environment flag is taken from the block only when a reset was requested.
                if(bResetAssetBuilderContext)
                {
                    doc.AssetBuilderContext.IsUnderAssetBuilderEnvironment = asd.IsUnderAssetBuilderEnvironment;
                }
            }
            else if (bResetAssetBuilderContext)
            {
                // Reset happens only when the block has no asset data and the caller asked for it.
                doc.AssetBuilderContext.Reset();
            }
        }

        /// <summary>
        /// Save the associated 3d model information to the block currently being edited.
        /// </summary>
        /// <param name="doc"></param>
        public static void SaveAssociate3DInformation(FactoryDocument doc)
        {
            if (doc == null || doc.AssetBuilderContext == null)
            {
                return;
            }
            bool bFlushData = false;
            // check acad asset data
            ACADAssetData asd = ACADAssetPublishUtils.GetAssetDataFromBlockId(doc.AssetBuilderContext.SelectedBlockID, true);
            if (asd == null)
            {
                asd = new ACADAssetData();
            }

            // check associated 3d path
            if (String.Compare(asd.Associate3DPath, doc.AssetBuilderContext.Associated3DModelPath, false) != 0)
            {
                asd.Associate3DPath = doc.AssetBuilderContext.Associated3DModelPath;
                bFlushData = true;
            }

            // get transform matrix from associate3d to asset block def coorinate system
            Matrix3d associatePivotTransform = GetImport3DModelPivotTransform(doc);
            ComponentLocation associateLocation = MatrixUtil.ConvertFromMatrix3dToComponentLocation(associatePivotTransform);
            // The block is written only when the path or the pivot changed, to avoid needless
            // writes.
            if (!(asd.Associated3DModelPivotTransform).Equals((associateLocation)))
            {
                bFlushData = true;
                doc.AssetBuilderContext.Associated3DModelPivotTransform = associatePivotTransform;
                asd.Associated3DModelPivotTransform = associateLocation;
            }

            if (bFlushData)
            {
                // The translated path is copied in only when something else changed.
                asd.TranslatedDWGPathForAssociate3D = doc.AssetBuilderContext.TranslatedDWGPathForAssociate3D;
                ACADAssetPublishUtils.SetAssetDataToBlock(doc.AssetBuilderContext.SelectedBlockID, asd);
            }
        }

        /// <summary>
        /// Show Asset Editor or Asset Builder changed, call this function to save asset data to the current block.
        /// </summary>
        /// <param name="doc">document whose asset data to set</param>
        /// <param name="bEnter">true means show asset editor;false means show asset Builder</param>
        public static void SaveEnterLeaveAB(FactoryDocument doc, bool bEnter)
        {
            // Null when there is no document, no context or no selected block; nothing is written
            // then.
            ACADAssetData asd = GetOrCreateAcadAssetData(doc);
            if (asd != null)
            {
                asd.IsUnderAssetBuilderEnvironment = bEnter;
                ACADAssetPublishUtils.SetAssetDataToBlock(doc.AssetBuilderContext.SelectedBlockID, asd);
            }
        }

        /// <summary>
        /// Check and get the asset data of the block currently being edited. If not present, create a new one.
        /// </summary>
        /// <param name="doc">document whose asset data to set</param>
        /// <returns>ACADAssetData</returns>
        private static ACADAssetData GetOrCreateAcadAssetData(FactoryDocument doc)
        {
            if (doc == null || doc.AssetBuilderContext == null ||
                ObjectId.Null == doc.AssetBuilderContext.SelectedBlockID)
            {
                return null;
            }

            ACADAssetData asd = null;
            // The transaction is never committed; it is used only to open the block definition for
            // read.
            using (Transaction tr = doc.NativeDocument.Database.TransactionManager.StartTransaction())
            {
                // check ACADAssetData, if it does not exist, create a new one
                asd = ACADAssetPublishUtils.GetAssetDataFromBlockId(doc.AssetBuilderContext.SelectedBlockID, true);
                if (asd == null)
                {
                    BlockTableRecord blockDef = (BlockTableRecord)tr.GetObject(doc.AssetBuilderContext.SelectedBlockID, OpenMode.ForRead, false);
                    if (blockDef == null)
                    {
                        return null;
                    }
                    // create a new ACADAssetData
                    asd = CreateNewAssetData(doc, blockDef);
                }
                // An empty name is filled with the selected block's name.
                if (String.IsNullOrEmpty(asd.Name))
                {
                    asd.Name = doc.AssetBuilderContext.SelectedBlockName;
                }

                Property descriptorProp = asd.InstanceProperties.DescriptorProperty;
                // Defaults: the descriptor shows the asset name and is visible; the extended
                // descriptor is empty and hidden.
                string descriptorValue = descriptorProp != null ? descriptorProp.Value : asd.Name;
                bool descriptorVisible = descriptorProp != null ? descriptorProp.DisplayInCAD : true;
                Property descriptorExtProp = asd.InstanceProperties.DescriptorExtProperty;
                string descriptorExtValue = descriptorExtProp != null ? descriptorExtProp.Value : string.Empty;
                bool descriptorExtVisible = descriptorExtProp != null ? descriptorExtProp.DisplayInCAD : false;
                // Descriptor data is always rewritten, even for existing asset data, so both
                // values are set together.
                asd.InstanceProperties.SetAssetDescriptorData(descriptorValue, descriptorVisible, descriptorExtValue, descriptorExtVisible);
            }

            return asd;
        }

        /// <summary>
        /// set Extrude3D Height to Block definition
        /// </summary>
        /// <param name="doc"></param>
        public static void SaveExtrude3DHeightInformation(FactoryDocument doc)
        {
            ACADAssetData asd = GetOrCreateAcadAssetData(doc);
            if (asd != null)
            {
                asd.EnableExtrusion = doc.AssetBuilderContext.EnableExtrusion;
                asd.ExtrusionHeight = doc.AssetBuilderContext.Extrude3DHeight;
                asd.KeepOriginal3D = doc.AssetBuilderContext.KeepOriginal3D;
                // The unit is updated only when one was chosen; otherwise the stored unit is kept.
                if (doc.AssetBuilderContext.Extrude3DUnit != null)
                {
                    asd.Unit = FactoryUnits.GetLengthUnitEnum(doc.AssetBuilderContext.Extrude3DUnit);
                }
                ACADAssetPublishUtils.SetAssetDataToBlock(doc.AssetBuilderContext.SelectedBlockID, asd);
            }
        }

        /// <summary>
        /// Compute the version as the MD5 of the asset info and xdata of the definition.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static string GetSelectedBlockIDVersion(FactoryDocument doc)
        {
            // Returns an empty string, not a hash, when no block is selected.
            if (doc.AssetBuilderContext.SelectedBlockID == ObjectId.Null)
            {
                return string.Empty;
            }

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            using (Transaction tr = doc.NativeDocument.Database.TransactionManager.StartTransaction())
            {
                BlockTableRecord blockDef = (BlockTableRecord)tr.GetObject(doc.AssetBuilderContext.SelectedBlockID, OpenMode.ForRead, false);
                if (blockDef == null)
                {
                    return string.Empty;
                }
                ACADAssetData asd = ACADAssetPublishUtils.GetAssetDataFromBlock(blockDef, true);
                // Asset data and xdata are joined in a fixed order, so the hash changes whenever
                // either one changes.
                builder.Append(asd.SaveToString());

                if (blockDef.XData != null)
                {
                    builder.Append(blockDef.XData.ToString());
                }
            }
            return MD5Util.CalcMD5(builder.ToString());
        }

        /// <summary>
        /// create a new ACADAssetData
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="blockDef"></param>
        /// <returns></returns>
        private static ACADAssetData CreateNewAssetData(FactoryDocument doc, BlockTableRecord blockDef)
        {
            ACADAssetData asd = new ACADAssetData();
            asd.Name = blockDef.Name;
            asd.InsertPoint = new Point3(0.0, 0.0, 0.0);
            asd.ExtrusionHeight = 1.0;
            asd.EnableExtrusion = true;

            // Falls back to the drawing's insertion units when the block has no units of its own.
            UnitsValue unit = ((UnitsValue.Undefined == blockDef.Units) ? blockDef.Database.Insunits : blockDef.Units);
            asd.Unit = ACADAssetPublishUtils.ConvertACADUnitsToInvUnits(unit);

            new ProjectPropertiesViewModel();
            new SummaryPropertiesViewModel();
            CustomPropertiesViewModel customPVM = new CustomPropertiesViewModel();

            // The property group is requested with false, and the custom properties are copied
            // only when a group is returned.
            PropertyGroup propGroup = asd.InstanceProperties.CustomPropertiesGroup(false);
            if (propGroup != null)
            {
                foreach (CustomProperty cp in customPVM.CustomProperties)
                {
                    propGroup.AddProperty(cp.ConvertToProperty());
                }
            }

            return asd;
        }

        /// <summary>
        /// Get AssetBuilderContext by Document
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static AssetBuilderContext GetAssetBuilderContext(Document doc)
        {
            FactoryDocument factDoc = FactoryDocument.Find(doc);
            if (factDoc != null)
            {
                return factDoc.AssetBuilderContext;
            }
            return null;
        }

        /// <summary>
        /// Search Imported3dModel Instance and select it
        /// </summary>
        public static void SelectImported3dModel()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            AssetBuilderContext ctx = GetAssetBuilderContext(doc);

            if (ctx == null || ctx.Import3DModelID == ObjectId.Null)
            {
                return;
            }

            SelectEntity(doc, ctx.Import3DModelID);
        }

        /// <summary>
        /// Select Entity in document
        /// </summary>
        /// <param name="doc">document</param>
        /// <param name="entityId">Entity's ObjectId</param>
        private static void SelectEntity(Document doc, ObjectId entityId)
        {
            if (doc == null || entityId == ObjectId.Null)
            {
                return;
            }

            // The selection is cleared before the single id is set, so earlier picks do not stay
            // selected.
            doc.Editor.SetImpliedSelection(new ObjectId[0]);
            ObjectId[] ids = { entityId };
            doc.Editor.SetImpliedSelection(ids);
            doc.Editor.UpdateScreen();
        }

        /// <summary>
        /// Determine whether block can be published as asset instance.
        /// </summary>
        /// <param name="blockTableRecord">block to check</param>
        /// <returns>return true if the block can be published as asset instance; otherwise false.</returns>
        public static bool BlockCanBePublished(BlockTableRecord blockTableRecord)
        {
            if (blockTableRecord == null)
            {
                return false;
            }

            // A block that is already an asset is not offered again.
            if (DwgAssetIdentifier.IsAssetBlockTableRecord(blockTableRecord))
            {
                return false;
            }

            // Builtin blocks cannot be published as asset instance.
            if (blockTableRecord.IsAnonymous || blockTableRecord.IsLayout ||
               blockTableRecord.IsDependent || blockTableRecord.IsFromExternalReference || blockTableRecord.IsFromOverlayReference)
            {
                return false;
            }

            return true;
        }

        public static void DoEnterAssetEditorCommand()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }
            // The command is queued, and the option activates the target document and waits for
            // the command to finish.
            doc.SendCommandToExecute("_FACT_EnterAssetEditor", SendCommandOptions.ActivateDocumentIfDifferentAndWaitUnitlCmdFinished);
        }

        public static void DoEnterAssetBuilderCommand()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }
            doc.SendCommandToExecute("_FACT_EnterAssetBuilder", SendCommandOptions.ActivateDocumentIfDifferentAndWaitUnitlCmdFinished);
        }

        /// <summary>
        /// Check whether the specified BlockTableRecord belongs to the specified database.
        /// </summary>
        /// <param name="database"></param>
        /// <param name="blkred"></param>
        /// <returns></returns>
        public static bool BlockTableRecordBelongsToDatabase(
            Autodesk.AutoCAD.DatabaseServices.Database database,
            BlockTableRecord blkred)
        {
            if (database == null || blkred == null)
            {
                return false;
            }

            using (Transaction transaction = database.TransactionManager.StartOpenCloseTransaction())
            {
                BlockTable blkTbl = (BlockTable)transaction.GetObject(
                    database.BlockTableId,
                    Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false);
                // Membership is judged by an id match against the block table entries.
                foreach (ObjectId id in blkTbl)
                {
                    if (id == blkred.Id)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Use Library API
        /// </summary>
        /// <param name="familyId">family that representation belongs to</param>
        /// <param name="repfilePath">representation file path</param>
        /// <param name="format">IRepresentationFormat</param>
        /// <param name="pivot">BlockReference.TransformBy() matrix3d</param>
        public static void DoAddRepresentation(String familyId, String repfilePath, IRepresentationFormat format, Matrix3d pivot)
        {
            // add representation definition
            SimpleRepresentationDefinition rp = new SimpleRepresentationDefinition(repfilePath, format);

            // Transpose
            Matrix3d transpose = pivot.Transpose();

            // serialize as string
            string pivotValue = SerializableUtil.SerializeToString<double[]>(transpose.ToArray(), SerializableUtil.XmlSettings.Xml1_1, null);

            // The pivot is stored as a property string on the representation.
            rp.SetProperty("BasicInfo", "Pivot", pivotValue);

            // familyId must be a valid GUID string; otherwise the Guid constructor throws.
            Library.AddAssetRepresentationDefinition(new Guid(familyId), rp);
        }

        #endregion Associate 3D Model Implementation

        #endregion Associate 3D Model

        #region generate nwc

        /// <summary>
        /// Generate NWC file for specifed asset
        /// </summary>
        /// <param name="strDwg3dPath"></param>
        /// <param name="assetFolder"></param>
        /// <param name="assetName"></param>
        /// <returns></returns>
        public static bool GenerateNWCForAsset(String strDwg3dPath, String assetFolder, String assetName)
        {
            if (String.IsNullOrEmpty(strDwg3dPath) || String.IsNullOrEmpty(assetFolder) || String.IsNullOrEmpty(assetName))
            {
                throw new ArgumentException("GenerateNWCForAsset");
            }

            // Builds the file beside the 3D drawing first, then copies it into the asset folder
            // under the asset name.
            String NWCPath2 = GenerateNWCForAssociated3dFile(strDwg3dPath);
            if (String.IsNullOrEmpty(NWCPath2) || !File.Exists(NWCPath2))
            {
                return false;
            }
            String NWCPath = System.IO.Path.Combine(assetFolder, assetName + ".nwc");
            System.IO.FileInfo fileInfo = new FileInfo(NWCPath);
            // A read-only target is made writable so the overwriting copy does not fail.
            if (fileInfo.Exists && fileInfo.IsReadOnly)
            {
                fileInfo.IsReadOnly = false;
            }
            System.IO.File.Copy(NWCPath2, NWCPath, true);
            return true;
        }

        /// <summary>
        /// Copy system default nws file to the asset folder
        /// </summary>
        /// <param name="nwsFilePath"></param>
        /// <param name="assetFolder"></param>
        /// <param name="assetName"></param>
        /// <returns></returns>
        public static bool CopyNWSForAsset(String nwsFilePath, String assetFolder, String assetName)
        {
            System.IO.FileInfo fileInfo = new FileInfo(nwsFilePath);
            String Dest = System.IO.Path.Combine(assetFolder, assetName + fileInfo.Extension);
            // Does not overwrite; copying throws when the target file already exists.
            System.IO.File.Copy(nwsFilePath, Dest);
            return true;
        }

        public static string GenerateNWCForAssociated3dFile(string strDwg3dPath)
        {
            if (String.IsNullOrEmpty(strDwg3dPath) || !File.Exists(strDwg3dPath))
            {
                throw new ArgumentNullException("GenerateNWCForAssociated3dFile");
            }

            return GenerateNWCInternal(strDwg3dPath, Path.GetDirectoryName(strDwg3dPath));
        }

        /// <summary>
        /// Generate NWC file from 3d file
        /// </summary>
        /// <param name="_3dDWGFilePath">source file path</param>
        /// <param name="targetDirectory">directory to put NWC file</param>
        private static string GenerateNWCInternal(string _3dDWGFilePath, string targetDirectory)
        {
            if (!File.Exists(_3dDWGFilePath) || String.IsNullOrEmpty(targetDirectory))
            {
                throw new ArgumentException("GenerateNWCForImported3dFile");
            }

            if (!File.Exists(ACADAssetPublishUtils.AcCoreConsoleExecutable))
            {
                throw new FileNotFoundException("GenerateNWCForImported3dFile");
            }

            // The script is written next to the drawing and overwrites any script of the same
            // name.
            String scrFile = Path.ChangeExtension(_3dDWGFilePath, ".scr");
            CreateNWCOUTScript(scrFile);

            String arguments = String.Format(CultureInfo.CurrentCulture, "/i \"{0}\" /s \"{1}\"", _3dDWGFilePath, scrFile);
            String workingDirectory = targetDirectory;

            // Runs the console with the drawing and script and waits for it to finish.
            ACADAssetPublishUtils.SpawnProcess(ACADAssetPublishUtils.AcCoreConsoleExecutable, arguments, workingDirectory, false, true, false, null);
            // The output path is inferred from the drawing name; the file exists only if the
            // console produced it, so callers check for it.
            return Path.Combine(targetDirectory, System.IO.Path.GetFileNameWithoutExtension(_3dDWGFilePath) + ".nwc");
        }

        /// <summary>
        /// load AceCoreConsole.crx and do nwcout
        /// </summary>
        /// <param name="nwcoutScriptPath">script file path</param>
        private static void CreateNWCOUTScript(string nwcoutScriptPath)
        {
            using (StreamWriter stream = new StreamWriter(nwcoutScriptPath, false))
            {
                // The module is loaded first, so the later commands in the script are available in
                // the console.
                String arxLoad = String.Format("{0} \"{1}\"", "_.ARX _L", ACADAssetPublishUtils.AecCoreCRXPath);
                stream.WriteLine(arxLoad);
                stream.WriteLine("-DWGUNITS 4 2 1 _Yes _Yes _Yes _Yes");
                // need set FILEDIA to 0
                stream.WriteLine("FILEDIA 0");
                // In a script, the trailing space acts as Enter.
                stream.WriteLine("NWCOUT ");
            }
        }
        #endregion generate nwc
    }
}
