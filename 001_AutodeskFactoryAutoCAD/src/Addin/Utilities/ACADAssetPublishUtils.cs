/*
 * Stores serialized asset data in an Xrecord tied to a block definition and turns such a block
 * into publishable asset files. CreateDwgAssetFromBlock reads the block's asset data and clones
 * the block into a new in-memory drawing. It shifts the block so its insert point sits on the
 * origin, strips old asset data and annotation attributes, and adds fresh annotations on a
 * model-space reference. It then binds resolved xrefs, explodes nested references, purges
 * unreferenced definitions and saves the DWG. Other methods run external executables (an asset
 * creator and accoreconsole with generated DSD and script files) and return their exit codes, and
 * helpers map AutoCAD insertion units to measurement systems and length units.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Drawing2D;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.Core.AssetPublish.Objects;
using Autodesk.Factory.Utils;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Core.Settings;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.Common.Dwg;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.DwgUtils;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System.Diagnostics;
using System.Windows;

namespace Autodesk.Factory.AutoCAD.Addin.Utilities
{
    /// <summary>
    /// Stateless helpers; the only shared value is the marker constant below.
    /// </summary>
    internal static class ACADAssetPublishUtils
    {
        /// <summary>
        /// Marker value written first into the Xrecord's result buffer. The reader finds it and
        /// concatenates every value after it, so it must stay identical on the write and read
        /// sides.
        /// </summary>
        private const string AssetDataName = "ASSET_DATA";

        #region  Asset Data on Block

        /// <summary>
        /// Writes the data to the block's Xrecord inside one transaction. When the active document
        /// is in the asset builder environment, it also writes the same data to model space of the
        /// block's database. A null assetData writes an empty string, which readers turn back into
        /// null.
        /// </summary>
        public static void SetAssetDataToBlock(ObjectId blockDefId, ACADAssetData assetData)
        {
            using (var transaction = blockDefId.Database.TransactionManager.StartTransaction())
            {
                // The `as` cast yields null when the id is not a block table record.
                BlockTableRecord dbObject = transaction.GetObject(blockDefId, OpenMode.ForRead) as BlockTableRecord;
                SetAssetDataToXrecord(dbObject, assetData);

                // This is the active document, which need not own blockDefId's database. The
                // selected-block check below ties the two together.
                FactoryDocument factoryMDIActive = FactoryDocument.Find(AcadApp.DocumentManager.MdiActiveDocument);
                if (factoryMDIActive != null && factoryMDIActive.AssetBuilderContext != null && factoryMDIActive.AssetBuilderContext.IsUnderAssetBuilderEnvironment && factoryMDIActive.AssetBuilderContext.SelectedBlockID == blockDefId)
                {
                    if (factoryMDIActive.AssetBuilderContext.SelectedBlockDictionaryID.IsNull)
                    {
                        // Only filled when still null, so a dictionary id already recorded is
                        // kept.
                        factoryMDIActive.AssetBuilderContext.SelectedBlockDictionaryID = dbObject.ExtensionDictionary;
                    }
                }


                // Model space gets a second copy of the same data, so the two copies agree only
                // while every write goes through this method.
                if (AssetBuilderUtil.IsInAssetBuilderEnvironment(AcadApp.DocumentManager.MdiActiveDocument) == true)
                {
                    BlockTable blockTable = transaction.GetObject(blockDefId.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord dbObject2 = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                    SetAssetDataToXrecord(dbObject2, assetData);
                    if (factoryMDIActive != null)
                    {
                        // The version is read after both Xrecords were written in this
                        // transaction, so it reflects the new data.
                        factoryMDIActive.AssetBuilderContext.CurrentAssetVersion = AssetBuilderUtil.GetSelectedBlockIDVersion(factoryMDIActive);
                    }
                }

                // Disposing an uncommitted AutoCAD transaction aborts it, so without this commit
                // neither Xrecord write would persist.
                transaction.Commit();
            }
        }

        // Removes the asset data from an block definition
        public static void RemoveAssetDataFromBlock(ObjectId blockDefId)
        {
            // Remove asset data is same as setting null.
            SetAssetDataToBlock(blockDefId, null);
        }

        // Gets the asset data from an block definition
        public static ACADAssetData GetAssetDataFromBlock(BlockTableRecord blockDef, bool convertToCurrentCulture = true)
        {
            // Both a missing Xrecord and a missing marker give null or empty here, and either one
            // yields a null result rather than an exception.
            string data = GetAssetDataFromXrecord(blockDef);
            ACADAssetData metadata = string.IsNullOrEmpty(data) ? null : SerializableUtil.DeserializeFromString<ACADAssetData>(data);
            if (metadata != null)
                metadata.ConvertToInstancePropertyModel();

            if (metadata != null && convertToCurrentCulture)
                metadata.ConvertToCurrentCulture();

            return metadata;
        }

        /// <summary>
        /// Same read pipeline as GetAssetDataFromBlock, but it opens the block through an
        /// open-close transaction that is committed before returning. Deserialization exceptions
        /// propagate out of the using block.
        /// </summary>
        public static ACADAssetData GetAssetDataFromBlockId(ObjectId blockDefId, bool convertToCurrentCulture = true)
        {
            using (var transaction = blockDefId.Database.TransactionManager.StartOpenCloseTransaction())
            {
                string data = GetAssetDataFromXrecord(blockDefId, transaction);
                ACADAssetData metadata = string.IsNullOrEmpty(data) ? null : SerializableUtil.DeserializeFromString<ACADAssetData>(data);
                if (metadata != null)
                    metadata.ConvertToInstancePropertyModel();

                if (metadata != null && convertToCurrentCulture)
                    metadata.ConvertToCurrentCulture();

                transaction.Commit();

                return metadata;
            }
        }

        #endregion

        #region  Asset Data on XRecord

        /// <summary>
        /// Replaces the whole result buffer with exactly two values: the marker and one DXF string
        /// holding the serialized data, or an empty string for removal.
        /// </summary>
        public static void SetAssetDataToXrecord(BlockTableRecord dbObject, ACADAssetData assetData)
        {
            Xrecord xrecord = DwgAssetIdentifier.GetAssetDataXrecord(dbObject, true);

            using (ResultBuffer rb = new ResultBuffer())
            {
                rb.AddValue(AssetDataName);
                rb.AddDxfString(assetData == null ? string.Empty : assetData.SaveToString());
                xrecord.Data = rb;
            }
        }

        /// <summary>
        /// Returns null for a missing Xrecord or buffer. Otherwise it scans for the first marker
        /// and concatenates the string form of every later value. After that inner loop, i equals
        /// Length - 1, so the outer loop ends and later markers are never seen. For example,
        /// [ASSET_DATA, "ab", "c"] gives "abc". With no marker the result is an empty string.
        /// </summary>
        private static string GetAssetDataFromXrecordInternal(Xrecord xrecord)
        {
            if (xrecord == null)
                return null;

            ResultBuffer rb = xrecord.Data;
            if (rb == null)
                return null;

            // Get asset data from the XRecord. We have already checked the 
            // asset name and asset id in the asset data, so we get asset
            // data directly now.
            string data = string.Empty;
            TypedValue[] args = rb.AsArray();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].Value.Equals(AssetDataName))
                {
                    while (i < args.Length - 1)
                        data += (args[++i].Value).ToString();
                }
            }
            return data;
        }

        /// <summary>
        /// Passes false to the lookup, unlike the setter, and returns null for a null block or a
        /// missing Xrecord.
        /// </summary>
        public static string GetAssetDataFromXrecord(BlockTableRecord blockDef)
        {
            if (blockDef == null)
                return null;

            Xrecord xrecord = DwgAssetIdentifier.GetAssetDataXrecord(blockDef, false);
            if (xrecord == null)
                return null;

            return GetAssetDataFromXrecordInternal(xrecord);
        }

        /// <summary>
        /// Extension on ObjectId that uses the caller's transaction. Erased ids return null, and
        /// the Xrecord is opened ForWrite within that transaction.
        /// </summary>
        public static string GetAssetDataFromXrecord(this ObjectId blockDefId, Transaction transaction)
        {
            if (blockDefId.IsErased)
                return null;

            Xrecord xrecord = DwgAssetIdentifier.GetAssetDataXrecord(blockDefId, transaction, false, OpenMode.ForWrite);
            if (xrecord == null)
                return null;

            return GetAssetDataFromXrecordInternal(xrecord);
        }

        #endregion

        #region Solid on Block

        /// <summary>
        /// Depth-first search that returns true at the first visible, non-null Solid3d. It recurses
        /// into every nested reference's definition, each recursion opening its own nested
        /// transaction. No transaction is committed, which is harmless because everything is opened
        /// ForRead.
        /// </summary>
        public static bool HasSolid(ObjectId blockDefId)
        {
            using (var transaction = blockDefId.Database.TransactionManager.StartTransaction())
            {
                BlockTableRecord blockDef = (BlockTableRecord)transaction.GetObject(blockDefId, OpenMode.ForRead, false);
                if (blockDef == null)
                    return false;

                foreach (ObjectId id in blockDef)
                {
                    Entity entity = (Entity)transaction.GetObject(id, OpenMode.ForRead);
                    Solid3d solid = entity as Solid3d;
                    BlockReference nestedBlock = entity as BlockReference;

                    if (solid != null)
                    {
                        // A hidden or null solid does not end the search; later entities and
                        // nested blocks are still checked.
                        if (solid.Visible == false || solid.IsNull == true)
                            continue;

                        return true;
                    }
                    else if (nestedBlock != null)
                    {
                        if (HasSolid(nestedBlock.BlockTableRecord) == true)
                            return true;
                    }
                }

                return false;
            }
        }

        #endregion

        #region  Create DWG Asset file at server side


        // Create Dwg Asset files
        public static bool CreateDwgAssetFromBlock(string targetDwgFilePath,
                                                   string assetName,
                                                   string assetId,
                                                   bool bSupportsExtrusion,
                                                   ObjectId sourceBlockDefId,
                                                   ref Extents3d blockRefExtents,
                                                   ref LengthUnit documentUnits)
        {
            // Returns false only when the source block cannot be opened or its asset data fails to
            // parse. It returns true after the new DWG is saved, and SaveAs or cloning exceptions
            // propagate. blockRefExtents and documentUnits are outputs filled along the way.
            string blockDefName = null;
            ACADAssetData assetData = null;
            UnitsValue documentInsUnits = UnitsValue.Undefined;

            Database sourceDatabase = sourceBlockDefId.Database;
            using (Transaction transaction = sourceDatabase.TransactionManager.StartTransaction())
            {
                BlockTableRecord blockDef = (BlockTableRecord)transaction.GetObject(sourceBlockDefId, OpenMode.ForRead, false);
                if (blockDef == null)
                    return false;

                blockDefName = blockDef.Name;
                // The block's own units win, and Undefined falls back to the database INSUNITS.
                // For example, an Undefined block in a Millimeters drawing yields Millimeters,
                // which maps to LengthUnit.Millimeter and Metric measurement.
                documentInsUnits = blockDef.Units == UnitsValue.Undefined ? sourceDatabase.Insunits : blockDef.Units;
                documentUnits = ConvertACADUnitsToInvUnits(documentInsUnits);

                try
                {
                    // Any exception while reading or deserializing is turned into a false result
                    // before the target database exists.
                    assetData = GetAssetDataFromBlock(blockDef);
                }
                catch(System.Exception)
                {
                    // Failed to read the asset data.
                    return false;
                }
            }

            // Create a new database to hold copy of asset
            using (Database targetDatabase = new Database(true, true))
            {
                // The new drawing takes the source units, and its measurement system is derived
                // from them so the two stay consistent.
                targetDatabase.Insunits = documentInsUnits;
                targetDatabase.Measurement = MeasurementFromUnits(documentInsUnits);

                // find the current annotation scale
                AnnotationScale annotationScale = null;
                // Makes the first 1:1 annotation scale current so annotations added later are
                // created at that scale. If none is found, the default current scale stays.
                ObjectContextCollection objectContextCollection = targetDatabase.ObjectContextManager.GetContextCollection("ACDB_ANNOTATIONSCALES");
                if (null != objectContextCollection)
                {
                    ObjectContextCollectionEnumerator enumerator = objectContextCollection.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        AnnotationScale scale = enumerator.Current as AnnotationScale;
                        if (scale.Scale == 1.0)
                        {
                            annotationScale = scale;
                            targetDatabase.Cannoscale = annotationScale;
                            break;
                        }
                    }
                }

                // Copy the block definition we want to the target drawing
                using (Transaction blockTransaction = targetDatabase.TransactionManager.StartTransaction())
                {
                    IdMapping mapping = new IdMapping();
                    ObjectIdCollection idCollection = new ObjectIdCollection();
                    idCollection.Add(sourceBlockDefId);
                    // Replace cloning brings the block definition and what it references into the
                    // target block table. The clone keeps the source name, which the lookup below
                    // relies on.
                    sourceDatabase.WblockCloneObjects(idCollection, targetDatabase.BlockTableId, mapping, DuplicateRecordCloning.Replace, false);

                    // Rename the cloned block to that of actual asset id and name
                    BlockTable blockTable = (BlockTable)blockTransaction.GetObject(targetDatabase.BlockTableId, OpenMode.ForRead, false);
                    BlockTableRecord blockDef = (BlockTableRecord)blockTransaction.GetObject(blockTable[blockDefName], OpenMode.ForWrite);
                    // Invariant formatting gives "{assetName}_{assetId}", for example "Pump_42",
                    // regardless of the user's culture.
                    blockDef.Name = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}_{1}", assetName, assetId);

                    // Unlock layers
                    List<ObjectId> plotList;
                    targetDatabase.UnlockAllLayers(out plotList);

                    // Shift the cloned block so that insert point of asset data aligns on origin, this is an important step as the 2D image
                    // excluded all geometries that with out positive z-extents, we need to shift block so we can place annotation in the position
                    // where used to be. The assembly name/assembly number annotation position is based on base point of the block.
                    Point3 insertPoint = assetData.InsertPoint;
                    // Only X and Y are shifted; Z is kept. For example, an insert point of (10, 5,
                    // 3) moves every entity by (-10, -5, 0).
                    Matrix3d transformMat = Matrix3d.Displacement(new Vector3d(-insertPoint.X, -insertPoint.Y, 0));
                    foreach (ObjectId id in blockDef)
                    {
                        Entity entity = blockTransaction.GetObject(id, OpenMode.ForWrite) as Entity;
                        entity.TransformBy(transformMat);
                    }

                    // Runs in its own nested transaction on the target database, since blockDef
                    // now lives there, and leaves the marker with an empty data string.
                    RemoveAssetDataFromBlock(blockDef.ObjectId);

                    // remove asset data or block defs we brought with Wblock Clone
                    foreach (ObjectId id in blockTable)
                    {
                        if (id != blockDef.ObjectId)
                            DwgAssetIdentifier.RemoveAssetData(id);
                    }

                    // remove annotation attributes, they will be added back on from the data we extracted earlier
                    if(blockDef.HasAttributeDefinitions)
                    {
                        foreach (ObjectId id in blockDef)
                        {
                            AttributeDefinition attDef = blockTransaction.GetObject(id, OpenMode.ForWrite) as AttributeDefinition;
                            if (attDef != null && attDef.IsAnnotationAttribute())
                            {
                                attDef.Erase();
                            }
                        }
                    }


                    // Runs after the shift and the attribute cleanup, so it sees the final
                    // geometry of the definition.
                    DwgAssetIdentifier.SetAssetBasePointInfo(blockDef.ObjectId, blockTransaction);

                    //  Create Block Ref and Annotation Attributes
                    BlockTableRecord modelSpace = (BlockTableRecord)blockTransaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    // Because the geometry was shifted, a reference at the origin places the
                    // former insert point on the origin.
                    BlockReference blockRef = new BlockReference(Autodesk.AutoCAD.Geometry.Point3d.Origin, blockDef.ObjectId);
                    modelSpace.AppendEntity(blockRef);

                    blockTransaction.AddNewlyCreatedDBObject(blockRef, true);

                    AnnotationSettings annotationSettings = AnnotationSettings.CurrentSettings;
                    // Descriptor supplies the number and DescriptorExt the name. Only the number
                    // falls back to assetData.Name when blank; the name has no fallback.
                    string assemblyNumber = assetData.InstanceProperties.Descriptor;
                    string assemblyName = assetData.InstanceProperties.DescriptorExt;

                    // If descriptor is empty, fallback to metadata assetName
                    if (string.IsNullOrWhiteSpace(assemblyNumber))
                    {
                        assemblyNumber = assetData.Name;
                    }

                    using (ResetWorkingDatabaseHelper temporaryDatabaseGuard = new ResetWorkingDatabaseHelper(targetDatabase))
                    {
                        // Both orientation flags come from one setting and are true only when the
                        // vertical alignment is Top.
                        bool verticalAssemblyName = annotationSettings.VerticalAlignment == AnnotationVerticalAlignment.Top;
                        bool verticalLegend = verticalAssemblyName;
                        AnnotationUtils.AddAnnotationAttributes(targetDatabase, // no transaction on target database
                                                                blockTransaction,
                                                                blockRef,
                                                                assemblyNumber,
                                                                assemblyName,
                                                                annotationSettings.AnnotationFontName,
                                                                annotationSettings.AnnotationFontHeightValue,
                                                                verticalAssemblyName,
                                                                verticalLegend);
                    }

                    // Done with geometry.  Go ahead and resolve xrefs then bind them.
                    targetDatabase.ResolveXrefs(false, true);
                    // Collects the block table record ids of resolved xref nodes whose database is
                    // not the host drawing. Binding runs only when at least one was found.
                    var xrefIds = new ObjectIdCollection();
                    XrefGraph xRefGraph = targetDatabase.GetHostDwgXrefGraph(false);
                    for (int i = 0; i < xRefGraph.NumNodes; i++)
                    {
                        XrefGraphNode xRefNode = xRefGraph.GetXrefNode(i);
                        Database referenceDb = xRefNode.Database;
                        if (null != referenceDb &&
                            referenceDb != targetDatabase &&
                            XrefStatus.Resolved == xRefNode.XrefStatus)
                        {
                            ObjectId id = xRefNode.BlockTableRecordId;
                            xrefIds.Add(id);
                        }
                    }
                    if (xrefIds.Count > 0)
                    {
                        targetDatabase.BindXrefs(xrefIds, true);
                    }

                    // Explode blocks in the drawing, this will make sure we will be able to bring all of nested block over
                    // to the new drawing.  Make sure specified geometries are removed from ink&spit flow.
                    ObjectIdCollection nonExplodedBlocks = new ObjectIdCollection();
                    // Only references directly inside the asset block start an explode.
                    // ExplodeBlock reaches deeper levels by recursion and appends the pieces to
                    // blockDef.
                    foreach (ObjectId id in blockDef)
                    {
                        ObjectClass blockRefClass = RXObject.GetClass(typeof(BlockReference));
                        if (id.ObjectClass == blockRefClass)
                        {
                            ExplodeBlock(blockTransaction, id, blockDef, nonExplodedBlocks);
                        }
                    }

                    // Purge unused blocks, this will make sure that we don't include unreferenced definitions
                    PurgeBlocks(blockTransaction, targetDatabase);

                    // Commit changes
                    try
                    {
                        // because the block will be serialized by the inventor server which does not support 2.5D we need to ensure that the extents are 3D.
                        if (bSupportsExtrusion == false || RegistrySettings.UseBlockGeometryFor2dPublish())
                        {
                            // A zero box is reported when extrusion is unsupported or the registry
                            // setting asks for block geometry in 2D publish. Otherwise it is the
                            // reference's best-fit extents, and any failure computing them also
                            // yields the zero box.
                            blockRefExtents.Set(new Point3d(0, 0, 0), new Point3d(0, 0, 0));
                        }
                        else
                        {
                            blockRefExtents = blockRef.GeometryExtentsBestFit();
                        }
                    }
                    catch (System.Exception)
                    {
                        blockRefExtents.Set(new Point3d(0, 0, 0), new Point3d(0, 0, 0));
                    }

                    // Second attribute pass: it erases every definition that is neither an
                    // annotation attribute nor tagged with a prefix "ADSKFACTORY:", compared
                    // case-insensitively. For example, "adskfactory:Weight" is kept and "SERIAL"
                    // is erased.
                    if (blockDef.HasAttributeDefinitions)
                    {

                        foreach (ObjectId id in blockDef)
                        {
                            AttributeDefinition attDef = blockTransaction.GetObject(id, OpenMode.ForWrite) as AttributeDefinition;
                            if (attDef != null && !attDef.IsAnnotationAttribute() && !attDef.Tag.StartsWith("ADSKFACTORY:", StringComparison.OrdinalIgnoreCase))
                            {
                                attDef.Erase();
                            }
                        }
                    }
                    // The commit must come before SaveAs below, or the saved file would lack all
                    // edits made in this transaction.
                    blockTransaction.Commit();
                }

                // Save the new drawing
                targetDatabase.SaveAs(targetDwgFilePath, DwgVersion.Current);
            }
            return true;
        }

        /// <summary>
        /// Starts the executable, drains both redirected streams asynchronously and blocks without
        /// a timeout until it exits. Redirection requires useShellExecute to stay false, because
        /// Process.Start throws otherwise. When exitStatusFileName is given, the exit code comes
        /// from that file, resolved against workingDirectory, instead of from the process.
        /// Exceptions are rethrown unchanged.
        /// </summary>
        public static int SpawnProcess(string executablePath, string arguments, string workingDirectory, bool useShellExecute = false, bool createNoWindow = true, bool addInvServerToPath = false, string exitStatusFileName = null)
        {
            try
            {
                using (Process conversionProcess = new Process())
                {
                    conversionProcess.StartInfo.FileName = executablePath;
                    conversionProcess.StartInfo.Arguments = arguments;
                    conversionProcess.StartInfo.UseShellExecute = useShellExecute;
                    conversionProcess.StartInfo.CreateNoWindow = createNoWindow;
                    conversionProcess.StartInfo.WorkingDirectory = workingDirectory;
                    conversionProcess.StartInfo.RedirectStandardOutput = true;
                    conversionProcess.StartInfo.RedirectStandardError = true;
                    conversionProcess.EnableRaisingEvents = true;

                    if (addInvServerToPath)
                    {
                        InventorServerUtil.MakeInventorServerBinFirstInPATH(conversionProcess.StartInfo);
                    }                    

                    conversionProcess.ErrorDataReceived += (sendingProcess, errLine) =>
                    {
                    };

                    conversionProcess.Start();
                    // Reading both pipes while waiting keeps a chatty child from filling a pipe
                    // buffer and blocking, which would make WaitForExit never return.
                    conversionProcess.BeginErrorReadLine();
                    conversionProcess.BeginOutputReadLine();
                    conversionProcess.WaitForExit();

                    //if exit status file is issued then check if the file exists and read the exit code from it
                    //otherwise use the process exit code
                    if (!string.IsNullOrWhiteSpace(exitStatusFileName))
                    {
                        exitStatusFileName = System.IO.Path.Combine(workingDirectory, exitStatusFileName);
                        int exitCode;
                        // The boolean result is ignored. A missing file leaves -1, while an
                        // existing file whose text does not parse yields 0 from TryParse.
                        // Surrounding whitespace such as "3\r\n" still parses to 3.
                        GetExitCodeFromExistStatusFile(exitStatusFileName, out exitCode);
                        return exitCode;
                    }

                    return conversionProcess.ExitCode;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns false and -1 when the path is empty or the file is absent. Otherwise it returns
        /// whether the whole file text parses as an int.
        /// </summary>
        private static bool GetExitCodeFromExistStatusFile (string strExistStatusFilePath, out int exitCode)
        {
            exitCode = -1;
            if (string.IsNullOrEmpty(strExistStatusFilePath) || !System.IO.File.Exists(strExistStatusFilePath))
            {
                return false;
            }
            return int.TryParse(System.IO.File.ReadAllText(strExistStatusFilePath), out exitCode);
        }

        // Create Asset files
        public static int CreateInvAssetFromDwg(string publishInfoFilePath, string exitStatusFileName)
        {
            // The publish info path is passed quoted as the only argument, and its folder becomes
            // the working directory where the exit status file is looked up. The tool's bin folder
            // is placed first in PATH for the child.
            FileInfo publishInfoFileInfo = new FileInfo(publishInfoFilePath);
            string arguments = string.Format(CultureInfo.CurrentCulture, "\"{0}\"", publishInfoFilePath);
            string workingDirectory = publishInfoFileInfo.DirectoryName;

            return SpawnProcess(InventorServerUtil.Asset2DCreatorExecutable, arguments, workingDirectory, false, true, true, exitStatusFileName);
        }

        #endregion

        #region  Create DWF Asset file at client side

        /// <summary>
        /// Centers the image on a transparent square canvas whose side is the larger dimension. For
        /// example, 200x150 gives a 200x200 canvas with the image drawn at (0, 25). Integer halving
        /// drops odd pixels, so 101x100 gives offsets (0, 0). Sources that are not BitmapSource
        /// write no file.
        /// </summary>
        public static void CreateThumbnailFile(ImageSource thumbnail, string thumbnailPath)
        {
            BitmapSource bmpSrc = thumbnail as BitmapSource;
            if (bmpSrc == null)
                return;

            int width = bmpSrc.PixelWidth;
            int height = bmpSrc.PixelHeight;
            int dim = Math.Max(width, height);
            int offsetWidth = (dim - width) / 2;
            int offsetHeight = (dim - height) / 2;

            Bitmap bmp;
            BitmapEncoder pngEnc = new PngBitmapEncoder();
            pngEnc.Frames.Add(BitmapFrame.Create(bmpSrc));
            using (MemoryStream thumbMemoryStream = new MemoryStream())
            {
                pngEnc.Save(thumbMemoryStream);
                // The copy constructor is made while the stream is open, because an Image from
                // FromStream needs its stream for its lifetime while the copied Bitmap does not.
                bmp = new Bitmap(System.Drawing.Image.FromStream(thumbMemoryStream));
            }

            Bitmap newbmp = new Bitmap(dim, dim);
            Graphics gfx = Graphics.FromImage(newbmp);
            gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
            gfx.DrawImage(bmp, new System.Drawing.Rectangle(offsetWidth, offsetHeight, width, height), new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.GraphicsUnit.Pixel);
            gfx.Dispose();
            newbmp.Save(thumbnailPath); // PNG format
        }

        // Create DWF
        public static int CreateAssetDwf(string inputDwgFilePath, string dwfFilePath)
        {
            // The DSD is written beside the input DWG with the same base name, and the script
            // beside the DSD with a .scr extension. accoreconsole gets the DWG via /i and the
            // script via /s, and its own exit code is returned because no status file is used.
            string scriptPath = CreateScriptFile(CreateDSDFile(inputDwgFilePath, dwfFilePath));

            FileInfo dwgInfo = new FileInfo(inputDwgFilePath);
            string arguments = string.Format(CultureInfo.CurrentCulture, "/i \"{0}\" /s \"{1}\"", inputDwgFilePath, scriptPath);
            string workingDirectory = dwgInfo.DirectoryName;

            return SpawnProcess(AcCoreConsoleExecutable, arguments, workingDirectory);
        }

        private static string CreateScriptFile(string dsdFilePath)
        {
            string scriptFilePath = Path.ChangeExtension(dsdFilePath, ".scr");
            using (StreamWriter scriptFile = new StreamWriter(scriptFilePath))
            {
                // With FILEDIA 0, -PUBLISH reads the DSD path from the command line instead of
                // opening a dialog. The script sets it back to 1 afterwards.
                scriptFile.WriteLine("FILEDIA 0");
                scriptFile.Write("-PUBLISH ");
                scriptFile.WriteLine(dsdFilePath);
                scriptFile.WriteLine("FILEDIA 1");
            }
            return scriptFilePath;
        }

        private static string CreateDSDFile(string dwgFilePath, string dwfFilePath)
        {
            string dsdFilePath = Path.ChangeExtension(dwgFilePath, ".dsd");
            // For an input such as "Pump_42.dwg", the sheet title is "Pump_42-Model" and the DSD
            // becomes "Pump_42.dsd" in the same folder.
            string sheetTitle = Path.GetFileNameWithoutExtension(dwgFilePath) + "-Model";
            string dwfOutputPath = Path.GetDirectoryName(dwfFilePath);
            try
            {
                // Fills the embedded template's placeholders with the sheet, input and output
                // values. If the resource is missing, the stream is null and the StreamReader
                // constructor throws, which propagates through the rethrow.
                using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Autodesk.Factory.AutoCAD.Addin.Resources.AssetDWFOutputFile.txt"))
                {
                    using (StreamReader reader = new StreamReader(manifestResourceStream))
                    {
                        string dsd = reader.ReadToEnd().Replace("%MODELSPACE_SHEET_NAME%", sheetTitle)
                                                       .Replace("%INPUT_DWG_FILE%", dwgFilePath)
                                                       .Replace("%OUTPUT_DWF_FILE%", dwfFilePath)
                                                       .Replace("%OUTPUT_DWF_DIRECTORY%", dwfOutputPath);

                        File.WriteAllText(dsdFilePath, dsd);
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
            return dsdFilePath;
        }

        #endregion

        #region  Executable Paths

        public static string AutoCADExecutableDirectory
        {
            // Directory of the host process's main module, recomputed on every access. The
            // executable paths below are resolved beside it.
            get { return Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName); }
        }

        public static string AcTranslatorsExecutable
        {
            get { return Path.Combine(AutoCADExecutableDirectory, "AcTranslators.exe"); }
        }

        public static string AcCoreConsoleExecutable
        {
            get { return Path.Combine(AutoCADExecutableDirectory, "accoreconsole.exe"); }
        }

        public static string AecCoreCRXPath
        {
            get { return Path.Combine(AutoCADExecutableDirectory, "aeccore.crx"); }
        }

        #endregion

        #region  Helper

        public static MeasurementValue MeasurementFromUnits(UnitsValue units)
        {
            // Only the imperial units listed map to English; every other value, including
            // Undefined, maps to Metric.
            switch (units)
            {
                case UnitsValue.Inches:
                case UnitsValue.Feet:
                case UnitsValue.Miles:
                case UnitsValue.MicroInches:
                case UnitsValue.Mils:
                case UnitsValue.Yards:
                    {
                        return MeasurementValue.English;
                    }
                default:
                    {
                        return MeasurementValue.Metric;
                    }
            }
        }

        public static LengthUnit ConvertACADUnitsToInvUnits(UnitsValue acadUnits)
        {
            // Units with no exact counterpart map to a nearby supported one: MicroInches and Mils
            // to Inch, Angstroms and Nanometers to Millimeter, Dekameters and Hectometers to
            // Meter, and astronomical scales to Kilometer. Undefined and unlisted values give
            // Centimeter.
            switch (acadUnits)
            {
                case UnitsValue.Undefined:
                    return LengthUnit.Centimeter;

                case UnitsValue.Inches:
                    return LengthUnit.Inch;

                case UnitsValue.Feet:
                    return LengthUnit.Foot;

                case UnitsValue.Miles:
                    return LengthUnit.Mile;

                case UnitsValue.Millimeters:
                    return LengthUnit.Millimeter;

                case UnitsValue.Centimeters:
                    return LengthUnit.Centimeter;

                case UnitsValue.Meters:
                    return LengthUnit.Meter;

                case UnitsValue.Kilometers:
                    return LengthUnit.Kilometer;

                case UnitsValue.MicroInches:
                case UnitsValue.Mils:
                    return LengthUnit.Inch;

                case UnitsValue.Yards:
                    return LengthUnit.Yard;

                case UnitsValue.Angstroms:
                case UnitsValue.Nanometers:
                    return LengthUnit.Millimeter;

                case UnitsValue.Microns:
                    return LengthUnit.Micron;

                case UnitsValue.Decimeters:
                    return LengthUnit.Decimeter;

                case UnitsValue.Dekameters:
                case UnitsValue.Hectometers:
                    return LengthUnit.Meter;

                case UnitsValue.Gigameters:
                case UnitsValue.Astronomical:
                case UnitsValue.LightYears:
                case UnitsValue.Parsecs:
                    return LengthUnit.Kilometer;

                default:
                    return LengthUnit.Centimeter;
            }
        }
        #endregion


        #region Helper Functions

        //Recursive function to explode a BlockReference (and all its sub blocks).
        private static void ExplodeBlock(Transaction transaction, ObjectId blockRefId, BlockTableRecord parentBlockDef, ObjectIdCollection unexplodedBlockDefIds)
        {
            // Depth-first: nested references inside this reference's definition are exploded into
            // that definition first, so every reference sharing it sees the change. Then this
            // reference is exploded, its entity pieces are appended to parentBlockDef and the
            // reference is erased. If AutoCAD refuses to explode, the reference stays.
            BlockReference blockRef = (BlockReference)transaction.GetObject(blockRefId, OpenMode.ForWrite);
            if (blockRef == null)
                return;

            BlockTableRecord blockDef = (BlockTableRecord)transaction.GetObject(blockRef.BlockTableRecord, OpenMode.ForWrite);
            if (blockDef == null)
                return;

            // Iterate all content of the block
            // Explode nested blocks first so that sub-entities are visible after parent block explode!
            foreach (ObjectId id in blockDef)
            {
                ObjectClass blockRefClass = RXObject.GetClass(typeof(BlockReference));
                if (id.ObjectClass == blockRefClass)
                    ExplodeBlock(transaction, id, blockDef, unexplodedBlockDefIds);
            }

            try
            {
                // Explode our block
                DBObjectCollection explodedObjs = new DBObjectCollection();
                // Explode fills the collection with new objects that are not yet in a database.
                // Only entities are appended and registered with the transaction.
                blockRef.Explode(explodedObjs);

                // Move exploded descendants to parent's block table record
                foreach (DBObject obj in explodedObjs)
                {
                    if (obj is Entity)
                    {
                        parentBlockDef.AppendEntity((Entity)obj);
                        transaction.AddNewlyCreatedDBObject(obj, true);
                    }
                }

                // Remove original block ref object because it was exploded.
                blockRef.Erase();
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                // Some objects are not explodable.
                // PROXY objects will throw E601 Explodable error as they were designed to never be explodable
                // Certain Region objects are also not explodable - this is for a purpose because explode would have actually destroyed valuable (design) related data
                // because they contain "virtual regions" or "virtual boundaries" possibly adding numerous props associated with the overall region.
                if (!unexplodedBlockDefIds.Contains(blockRef.BlockTableRecord))
                {
                    // Each failing definition is recorded and renamed only once, even when several
                    // references to it fail.
                    unexplodedBlockDefIds.Add(blockRef.BlockTableRecord);

                    // Rename block def with a unique name.
                    BlockTableRecord defToModify = (BlockTableRecord)transaction.GetObject(blockRef.BlockTableRecord, OpenMode.ForWrite);
                    if (defToModify != null)
                    {
                        string newBlockName = MakeUniqueName(defToModify.Name);
                        defToModify.Name = newBlockName;
                    }
                }
            }
        }

        /// <summary>
        /// Strips a trailing "_&lt;guid&gt;" if the text after the last underscore parses as a
        /// Guid, then appends "_" and a new Guid. So "Valve" and "Valve_&lt;old guid&gt;" both
        /// become "Valve_&lt;new guid&gt;", while "Valve_A" becomes "Valve_A_&lt;new guid&gt;". An
        /// underscore at index 0 is not treated as a separator.
        /// </summary>
        private static string MakeUniqueName(string name)
        {
            string newName = name;
            // Try a case insensitive match of the last 'xxxx-xxxx-xxxx-xxxxxxxxxxxxx'
            // which is an added Guid to ensure a unique name.
            int lastIndexOfUnderscore = newName.LastIndexOf('_');
            if (lastIndexOfUnderscore > 0)
            {
                // Get substring from + 1 because we start after the underscore...
                Guid temp;
                if (Guid.TryParse(newName.Substring(lastIndexOfUnderscore + 1), out temp))
                {
                    // Remove existing GUID
                    newName = newName.Substring(0, lastIndexOfUnderscore);
                }
            }
            newName += "_";
            newName += Guid.NewGuid().ToString();
            return newName;

        }

        //Recursive function to purge all unused blockdefs which keep removing blockdefs until there are non to remove
        private static void PurgeBlocks(Transaction transaction, Database database)
        {
            // Database.Purge reduces the collection to the ids that nothing references, and those
            // are erased. Erasing a definition can leave its nested definitions unreferenced, so
            // the loop repeats until Purge returns an empty set.
            BlockTable blockTable = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
            ObjectIdCollection ids = new ObjectIdCollection();
            do
            {
                ids.Clear();
                foreach (ObjectId id in blockTable)
                    ids.Add(id);

                // Purge the block-ids (does not purge nested block ref's block defs so we have to keep doing this)
                database.Purge(ids);

                foreach (ObjectId id in ids)
                {
                    DBObject obj = transaction.GetObject(id, OpenMode.ForWrite);
                    obj.Erase();
                }
            }
            while (ids.Count != 0);
        }
    }
    #endregion
}
