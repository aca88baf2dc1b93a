using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Requests;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.Common.Dwg;
using Autodesk.Factory.Common.Dwg.Extensions;
using Autodesk.Factory.Core.AssetChaining;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.Core.Main;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// Command to add an asset chaining in the active drawing.
    /// </summary>
    internal class AssetChainingCommand : FactoryAddinCommand
    {
        /// <summary>
        /// The command name used to invoke the command from AutoCAD.
        /// </summary>
        public const string COMMAND_STRING = "FACT_AssetChaining";

        /// <summary>
        /// The asset chaining object ID.
        /// </summary>
        private ObjectId m_assetChainId;

        /// <summary>
        /// The chaining style provider.
        /// </summary>
        private ChainingStyleProvider m_chainingStyleProvider;

        /// <summary>
        /// Drawing chaining style to apply.
        /// </summary>
        private ChainingStyle m_chainingStyle;

        /// <summary>
        /// Family information for asset chain type.
        /// </summary>
        private Family m_assetChainFamily;

        /// <summary>
        /// Variant name of current segment. If null, use default.
        /// </summary>
        private string m_activeVariantName;

        /// <summary>
        /// The ACAD factory document.
        /// </summary>
        protected FactoryDocument m_factoryDocument;

        public AssetChainingCommand()
            : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            // The AutoCAD command name this instance answers to; subclasses overwrite it with
            // their own constant.
            CommandString = COMMAND_STRING;
        }

        /// <summary>
        /// The command entry point.
        /// </summary>
        [CommandMethod("FACT", COMMAND_STRING, null, CommandFlags.Modal)]
        public override void ACADEntryPoint()
        {
            Execute();
        }

        /// <summary>
        /// Can the command be executed?
        /// </summary>
        protected override bool OnCanExecute()
        {
            // Chains are only built in model space, so the command is unavailable from a layout.
            return FactoryAddin.RibbonViewModel.InModelSpace;
        }

        /// <summary>
        /// Execute command.
        /// </summary>
        /// <param name="facDoc">The factory document.</param>
        protected override void OnExecute(FactoryDocument facDoc)
        {
            // Kept in a field because LoadAssetChainFamilyAndVariant reads the document from it,
            // including the override in the prompting subclass, so this must be set before that
            // call.
            m_factoryDocument = facDoc;
            var ed = facDoc.NativeDocument.Editor;

            // Execute with asset chain family style
            ExecuteWithAssetChainFamilyStyle(facDoc, ed);
        }

        /// <summary>
        /// Execute function with asset chain family chaining style.
        /// </summary>
        /// <param name="facDoc">The factory document.</param>
        /// <param name="ed">The editor.</param>
        private void ExecuteWithAssetChainFamilyStyle(FactoryDocument facDoc, Editor ed)
        {
            // Fails when no asset context is stored on the document or the chosen family is not an
            // asset chain family; nothing is drawn in that case.
            if (!LoadAssetChainFamilyAndVariant(out m_assetChainFamily, out m_activeVariantName))
            {
                string msg =
                    Environment.NewLine +
                    Resources.AssetChainingErrorInvokingFromAssetBrowser +
                    Environment.NewLine;
                ed.WriteMessage(msg);
                return;
            }
            try
            {
                // The style is looked up by the configured unit type; an InvalidOperationException
                // here means the family's style file has no style for that unit, and the command
                // stops with a message naming the unit.
                LoadFamilyChainingStyle();
            }
            catch (InvalidOperationException)
            {
                ed.WriteMessage(
                    Environment.NewLine +
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.AssetChainingFailedLoadingChainStyle,
                        AssetConfiguration.UnitType.ToString())
                    + Environment.NewLine);
                return;
            }
            // Get variant data of segment family from linkedAssetChainSegment
            ChainRouteDescriptor routeDescriptor;
            // Only adds a segment variant when a variant name was chosen and found; otherwise the
            // descriptor carries no variants and the default variant applies.
            GetChainSegmentFamilyVariants(out routeDescriptor);

            DrawRoute(routeDescriptor);
        }

        /// <summary>
        /// Load AssetChain Family and active variant name.
        /// </summary>
        /// <param name="assetChainFamily">Asset Chain Family.</param>
        /// <param name="variantName">Active Variant.</param>
        /// <returns>return true if successfully retrieved the chain family and variant, false otherwise</returns>
        protected virtual bool LoadAssetChainFamilyAndVariant(out Family assetChainFamily, out string variantName)
        {
            assetChainFamily = null;
            variantName = null;
            // The document value may hold either an AssetVariantContext or a bare Family,
            // depending on how the asset was picked.
            var value = m_factoryDocument.NativeDocument.GetValue<object>("FACT_AssetContext");
            if (value == null)
            {
                return false;
            }
            var context = value as AssetVariantContext;
            // A context whose family is not an asset chain is rejected without reaching the cast
            // below.
            if (context != null && context.Family.IsAssetChain)
            {
                assetChainFamily = context.Family;
                variantName = context.ActiveVariantName;
                return true;
            }
            if (context != null)
            {
                return false;
            }
            // Any value that is neither an AssetVariantContext nor a Family makes this cast throw
            // InvalidCastException.
            var assetFamily = (Family)value;
            if (assetFamily.IsAssetChain)
            {
                assetChainFamily = assetFamily;
                // A family with no active variant yields a null variant name, which later means
                // the default variant.
                variantName = assetFamily.GetActiveVariant()?.VariantName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Load chaining style of the specified asset unit type.
        /// </summary>
        private void LoadFamilyChainingStyle()
        {
            // The chain family's component file doubles as its chaining style file.
            var styleFile = m_assetChainFamily.ComponentFilePath;
            m_chainingStyleProvider = new ChainingStyleProvider { StyleFile = styleFile };
            // May throw InvalidOperationException, which the caller reports as a failed style
            // load.
            m_chainingStyle = m_chainingStyleProvider.GetStyle(AssetConfiguration.UnitType);
        }

        /// <summary>
        /// Fill AssetChainsegment families to link with assetChainSegment.
        /// </summary>
        /// <param name="routeDescriptor">The descriptor to fill with the segment data.</param>
        private void GetChainSegmentFamilyVariants(out ChainRouteDescriptor routeDescriptor)
        {
            routeDescriptor = new ChainRouteDescriptor()
            {
                Name = m_assetChainFamily.Name,
                AssetChainFamilyId = m_assetChainFamily.Id,
                UnitType = AssetConfiguration.UnitType
            };
            // Variants are resolved against the straight segment family, not the chain family
            // itself, so the chosen variant name must exist there.
            var assetChainSegmentFamily = m_assetChainFamily.AssetChainStraightSegmentFamily;

            if (!string.IsNullOrEmpty(m_activeVariantName))
            {
                // An unknown variant name is ignored silently, leaving the default variant in
                // effect.
                var variant = assetChainSegmentFamily.GetVariantWithName(m_activeVariantName);
                if (variant != null)
                {
                    var newVariant = new AssetVariant()
                    {
                        FamilyId = assetChainSegmentFamily.Id,
                        VariantId = variant.ID
                    };
                    routeDescriptor.AssetVariants.Add(newVariant);
                }
            }
        }

        /// <summary>
        /// Draw all the route of the asset chaining.
        /// </summary>
        /// <param name="routeDescriptor">The route descriptor.</param>
        private void DrawRoute(ChainRouteDescriptor routeDescriptor)
        {
            // Template widths are in centimetres; the factor converts them to the drawing's
            // insertion units, so a 50 cm template in a millimetre drawing gives a polyline width
            // of 500.
            double cmToInsunitsConversionFactor = DatabaseUtilities.GetCMToInsunitsConversionFactor(m_factoryDocument.Database.NativeDatabase);
            // The style must carry the route before any request built from it adds vertices or
            // validates polylines.
            m_chainingStyle.ChainRoute = routeDescriptor;
            var width = m_chainingStyle.StraightSegmentTemplate.Width * cmToInsunitsConversionFactor;
            BuildAssetChain(m_factoryDocument, width, routeDescriptor);
        }

        /// <summary>
        /// Filters the objects added to the selection.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SelectionAddedEventArgs"/> instance containing the event data.</param>
        /// <exception cref="System.InvalidOperationException">ed</exception>
        private void ed_SelectionAdded(object sender, SelectionAddedEventArgs e)
        {
            var activeEditor = sender as Editor;
            if (activeEditor == null)
            {
                // The handler is only hooked to an editor, so any other sender is treated as a
                // programming error.
                throw new InvalidOperationException("ed");
            }
            using (var transaction = activeEditor.Document.TransactionManager.StartTransaction())
            {
                // The index keeps advancing after a removal; each entry is judged by its position
                // at the moment it is read.
                for (int index = 0; index < e.AddedObjects.Count; index++)
                {
                    var objId = e.AddedObjects[index].ObjectId;
                    // Only polylines that are not already part of an asset chain may be converted.
                    if (!objId.ObjectClass.IsDerivedFrom(RXClass.GetClass(typeof(Polyline))) ||
                        AutoCADAssetChainUtils.HasRouteIntelligence(objId))
                    {
                        // Remove objects that are not polylines or are already linked to an asset chain.
                        e.Remove(index);
                        activeEditor.WriteMessage($"\n{Resources.AssetChainingSelectionInvalid}\n");
                    }
                }
            }
        }

        /// <summary>
        /// Build the asset chains.
        /// </summary>
        private void BuildAssetChain(FactoryDocument facDoc, double width, ChainRouteDescriptor routeDescriptor)
        {
            var cmdLine = facDoc.NativeDocument.Editor;

            // Ask the user to select a start point
            var polylineOpt = "Polyline";
            var startPointPromptOpts = AcadPromptUtil.CreatePromptOptions<PromptPointOptions>(
                Resources.AssetChainingStartPoint,
                new[] { polylineOpt },
                new[] { Resources.AssetChaining_Keyword_Polylines },
                new[] { 'P' });

            // Result to hold the point or keyword selected by the user
            var startPointResult = cmdLine.GetPoint(startPointPromptOpts);

            // Escape ends the command without building anything; other statuses that are neither
            // Keyword nor OK also build nothing.
            if (startPointResult.Status == PromptStatus.Cancel)
            {
                return;
            }

            bool isChainBuilt = false;
            if (startPointResult.Status == PromptStatus.Keyword)
            {
                if (startPointResult.StringResult.Equals(polylineOpt, StringComparison.OrdinalIgnoreCase))
                {
                    isChainBuilt = ConvertLineworkToAssetChain(facDoc, width, routeDescriptor);
                }
            }
            else if (startPointResult.Status == PromptStatus.OK)
            {
                var startPoint = startPointResult.Value;

                isChainBuilt = CreateNewAssetChain(facDoc, startPoint, width, routeDescriptor);
            }

            if (isChainBuilt)
            {
                // The drawing is only flagged as containing asset chains after at least one chain
                // was actually made or converted.
                facDoc.NativeDatabase.SetHasAssetChain(true, null);
            }
        }

        /// <summary>
        /// Create New Asset Chain.
        /// </summary>
        /// <param name="facDoc">The fac document.</param>
        /// <param name="startPoint">The start point.</param>
        /// <param name="width">The width.</param>
        /// <param name="routeDescriptor">The route descriptor.</param>
        /// <returns>True if Asset chain is successfully created; false otherwise.</returns>
        private bool CreateNewAssetChain(FactoryDocument facDoc, Point3d startPoint, double width, ChainRouteDescriptor routeDescriptor)
        {
            // Draw the assetchaining manually
            var activeEditor = facDoc.NativeDocument.Editor;

            // Create a new assetChain(polyline)
            var assetChain = new Polyline { Elevation = startPoint.Z };
            // The polyline starts with one vertex at the picked point, flattened to its XY plane;
            // Elevation keeps the picked Z.
            assetChain.AddVertexAt(0, startPoint.Convert2dInXYPlane(), 0, width, width);

            AssetChainingPreviewJig jig = null;
            var assetChainCreated = false;
            var request = new AssetChainingRequest(facDoc.Database.NativeDatabase, m_chainingStyle);
            // Each pass picks one more segment; the loop ends when the jig returns no end point or
            // a close succeeds.
            while (true)
            {
                if (jig == null)
                {
                    // The jig is created once and reused, so the state it keeps between picks
                    // (last start point, last bulge, close option) carries over.
                    jig = new AssetChainingPreviewJig(startPoint, width, request);
                }
                else
                {
                    jig.StartPoint = startPoint;
                }

                // reset you cursor allows to pick another second point
                do
                {
                    // Keyword input other than the close option redraws the preview without adding
                    // a segment.
                    activeEditor.Drag(jig);
                }
                while (jig.PromptResult.Status == PromptStatus.Keyword && !jig.CloseOptionChoosed);

                // No end point means the user ended the picking, so the chain is left as drawn.
                if (jig.EndPoint == null)
                {
                    break;
                }
                if (jig.CloseOptionChoosed)
                {
                    // On a failed close the loop continues, and the jig has been reset to a
                    // straight preview so the user can keep drawing.
                    if (CloseAssetChain(jig, request, assetChain))
                    {
                        break;
                    }
                    else
                    {
                        // Failed to close
                        var msg = Environment.NewLine + Resources.AssetChainingCloseFailed + Environment.NewLine;
                        activeEditor.WriteMessage(msg);
                    }
                }

                // The polyline is only added to the database after the first accepted segment, so
                // cancelling before that leaves nothing in the drawing.
                if (jig.IsChanged)
                {
                    if (!assetChainCreated)
                    {
                        AddAssetChainVertex(assetChain, jig, request);
                        // The ID is stored so later segments reopen the same polyline for write.
                        m_assetChainId = assetChain.AddToModelSpace(facDoc.NativeDatabase);
                        // Route intelligence is attached once, when the polyline first enters the
                        // drawing.
                        AutoCADAssetChainUtils.AddRouteIntelligenceToPolyline(m_assetChainId, routeDescriptor);
                        assetChainCreated = true;
                    }
                    else
                    {
                        using (var tran = facDoc.NativeDatabase.TransactionManager.StartTransaction())
                        {
                            // Later segments must reopen the polyline inside a transaction because
                            // the in-memory object is already database-resident.
                            assetChain = tran.GetObject(m_assetChainId, OpenMode.ForWrite) as Polyline;
                            AddAssetChainVertex(assetChain, jig, request);
                            tran.Commit();
                        }
                    }
                    // Must run after the vertex is added, since it records this segment's points
                    // and bulge for the next one.
                    SetJigParameters(jig);
                    assetChain.Draw();
                    // Store point as start point of next element
                    startPoint = jig.EndPoint.Value;
                }
            }
            // The jig is created on the first pass, which always runs, so it is set here.
            jig.UnregisterEvents();
            return assetChainCreated;
        }

        /// <summary>
        /// Converts the selected polylines to an asset chain by adding the route intelligence to them.
        /// </summary>
        /// <param name="facDoc">The factory document.</param>
        /// <param name="width">The chain width.</param>
        /// <param name="routeDescriptor">The route descriptor.</param>
        /// <returns>True if at least one polyline was converted; false otherwise.</returns>
        private bool ConvertLineworkToAssetChain(FactoryDocument facDoc, double width, ChainRouteDescriptor routeDescriptor)
        {
            var ed = facDoc.NativeDocument.Editor;
            var request = new AssetChainingRequest(facDoc.Database.NativeDatabase, m_chainingStyle);
            var selOptions = new PromptSelectionOptions();
            var msgFormat = "\n" + Resources.AssetChainingSelectionPrompt;
            selOptions.MessageForAdding = string.Format(CultureInfo.CurrentCulture, msgFormat, routeDescriptor.Name);
            // The filter is only hooked during this selection and always removed in finally, so it
            // cannot affect other selections.
            ed.SelectionAdded += ed_SelectionAdded;
            PromptSelectionResult result;
            try
            {
                result = ed.GetSelection(selOptions);
            }
            finally
            {
                ed.SelectionAdded -= ed_SelectionAdded;
            }
            // An empty or cancelled selection converts nothing and prints no summary.
            if (result.Status == PromptStatus.Cancel || result.Value == null || result.Value.Count == 0)
            {
                return false;
            }

            var objIds = result.Value.GetObjectIds();
            var polylinesConverted = 0;
            var nbOfPolylinesTested = 0;
            AssetChainSegmentsValidationStatus validationStatus = AssetChainSegmentsValidationStatus.Valid;
            using (var transaction = facDoc.NativeDatabase.TransactionManager.StartTransaction())
            {
                // Only entities that open as polylines are processed; each is opened for write so
                // its width can be set.
                foreach (var polyline in objIds.OfType<Polyline>(OpenMode.ForWrite))
                {
                    nbOfPolylinesTested++;
                    // Each polyline is validated as open or closed according to its own Closed
                    // flag.
                    validationStatus = request.IsPolylineValidToBeAssetChaining(polyline, polyline.Closed);
                    if (validationStatus == AssetChainSegmentsValidationStatus.Valid)
                    {
                        AutoCADAssetChainUtils.AddRouteIntelligenceToPolyline(polyline.ObjectId, routeDescriptor);
                        // Converted polylines get the chain width from the style, replacing any
                        // width they had.
                        polyline.ConstantWidth = width;
                        polylinesConverted++;
                    }
                }
                transaction.Commit();
            }
            var outputMsg = Environment.NewLine +
                            string.Format(
                                CultureInfo.CurrentCulture,
                                Resources.AssetChainingPolylineConvertToAssetChain,
                                polylinesConverted, nbOfPolylinesTested) +
                            Environment.NewLine;
            ed.WriteMessage(outputMsg);

            // Only the status of the last tested polyline is reported, so an earlier failure
            // followed by a valid polyline shows no reason.
            if (validationStatus != AssetChainSegmentsValidationStatus.Valid)
            {
                var message = GetMessageOfStatus(validationStatus);
                ed.WriteLineMessage(message);
            }

            return polylinesConverted > 0;
        }

        /// <summary>
        /// Gets the message of the status of validation
        /// </summary>
        /// <param name="validationStatus">The validation status.</param>
        /// <returns>The message describing the status.</returns>
        private string GetMessageOfStatus(AssetChainSegmentsValidationStatus validationStatus)
        {
            switch (validationStatus)
            {
                case AssetChainSegmentsValidationStatus.Valid:
                    return Resources.PolylineConvertToAssetChainStutus_OK;
                case AssetChainSegmentsValidationStatus.InvalidLine:
                    return Resources.PolylineConvertToAssetChainStutus_InvalidLine;
                case AssetChainSegmentsValidationStatus.InvalidLineArc:
                // Both arc-related statuses share one message.
                case AssetChainSegmentsValidationStatus.InvalidLineArcAlternate:
                    return Resources.PolylineConvertToAssetChainStutus_InvalidLineArc;
                case AssetChainSegmentsValidationStatus.InvalidClose:
                    return Resources.PolylineConvertToAssetChainStutus_InvalidClose;
                case AssetChainSegmentsValidationStatus.OtherErrors:
                    return Resources.PolylineConvertToAssetChainStutus_OtherErrors;
                default:
                    // Any status added to the enum without a message here throws.
                    throw new ArgumentOutOfRangeException(nameof(validationStatus));
            }
        }

        /// <summary>
        /// Set the jig parameters according to the segment type.
        /// </summary>
        /// <param name="jig">The jig.</param>
        private void SetJigParameters(AssetChainingPreviewJig jig)
        {
            if (jig == null) throw new ArgumentNullException(nameof(jig));

            // Once we have preview a linework or arc, next preview can be closed.
            jig.EnableCloseOption = true;

            // If jig was an arc turn previously, the start point should be set to the second point
            if (jig.PreviewType == AssetChainingPreviewType.ArcTurn)
            {
                // After an arc turn the next segment continues from the turn's second point.
                jig.LastStartPoint = jig.SecondPoint;
            }
            else
            {
                // If jig was a line previously, check if last and current jigs are parellel.
                var isParallel = false;
                if (jig.LastStartPoint != null)
                {
                    // Compares the direction of the previous segment with the new one to tell
                    // whether the chain runs straight on.
                    var vectorBetweenOldPoints = jig.StartPoint.Value.Convert2dInXYPlane() - jig.LastStartPoint.Value.Convert2dInXYPlane();
                    var vectorBetweenNewPoints = jig.EndPoint.Value.Convert2dInXYPlane() - jig.StartPoint.Value.Convert2dInXYPlane();
                    isParallel = vectorBetweenOldPoints.IsParallelTo(vectorBetweenNewPoints);
                }
                // The start point should be adjusted if lines are not parellel
                if (!isParallel)
                {
                    // Only a change of direction moves the reference start point; on a straight
                    // run the earlier start point is kept.
                    jig.LastStartPoint = jig.StartPoint;
                }
            }

            // If jig was an arc-turn in previous run, current bulge should not be used. Rather the arc turn bulge should be used.
            // if end point and arc turn end point are the same, the last preview was arc-turn
            if (jig.EndPoint == jig.ArcTurnEndPoint)
            {
                // ArcTurnBulge must have a value whenever the end points match; otherwise Value
                // throws.
                jig.LastBulge = jig.ArcTurnBulge.Value;
            }
            else
            {
                jig.LastBulge = jig.Bulge;
            }
        }

        /// <summary>
        /// Adds the asset chain vertex.
        /// </summary>
        /// <param name="assetChain">The asset chain.</param>
        /// <param name="jig">The jig preview.</param>
        /// <param name="request">The request.</param>
        /// <exception cref="ArgumentNullException">assetChain, jig or request</exception>
        private void AddAssetChainVertex(Polyline assetChain, AssetChainingPreviewJig jig, AssetChainingRequest request)
        {
            if (assetChain == null) throw new ArgumentNullException(nameof(assetChain));
            if (jig == null) throw new ArgumentNullException(nameof(jig));
            if (request == null) throw new ArgumentNullException(nameof(request));

            // Each preview type adds vertices in its own way; any other type adds nothing.
            if (jig.PreviewType == AssetChainingPreviewType.Linework)
            {
                request.AddAssetChainVertex(jig.LastBulge, jig.LastStartPoint, jig.StartPoint.Value, jig.EndPoint.Value, assetChain);
            }
            else if (jig.PreviewType == AssetChainingPreviewType.ArcTurn)
            {
                request.AddAssetChainVertex(
                    jig.LastBulge,
                    jig.LastStartPoint,
                    jig.StartPoint.Value,
                    jig.SecondPoint.Value,
                    jig.EndPoint.Value,
                    assetChain);
            }
            else if (jig.PreviewType == AssetChainingPreviewType.Curve)
            {
                // A curve only needs its bulge and end point; the start is the polyline's last
                // vertex.
                request.AddAssetChainVertex(jig.Bulge, jig.EndPoint.Value, assetChain);
            }
        }

        private bool CloseAssetChain(AssetChainingPreviewJig jig, AssetChainingRequest request, Polyline assetChain)
        {
            // The chain is closed only when the request validates it for closing.
            if (request.CanAssetChainBeClosed(assetChain) == AssetChainSegmentsValidationStatus.Valid)
            {
                // Close the polyline
                AutoCADAssetChainUtils.CloseAssetChain(assetChain.Id);
                return true;
            }
            else
            {
                // Cancel close option
                jig.CloseOptionChoosed = false;
                // Resetting the preview type returns the jig to straight segments after a refused
                // close.
                jig.PreviewType = AssetChainingPreviewType.Linework;
                return false;
            }
        }
    }
}
