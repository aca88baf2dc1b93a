/*
 * Turns a chosen face of the imported 3D model into the asset's landing plane. Under a document
 * lock and a transaction, the model is exploded recursively so its faces can be picked. The user
 * picks one region or surface, whose normal and extents are kept, and the transaction is aborted
 * to undo the explosion. TransformToLandingPlane then moves the model's block reference at once,
 * and a prompt offers to flip it. Yes reapplies the move with the normal reversed, Cancel applies
 * the inverse matrix, and the ribbons are refreshed at the end. OnExecute sets FactDocument first,
 * because NativeDocument and every helper read through it.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Ribbon;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.AutoCAD.Addin.Properties;

[assembly: CommandClass(typeof(Autodesk.Factory.AutoCAD.Addin.Commands.DefineLandingPlaneCommand))]

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
	/// <summary>
	/// Command to define landing plane.
	/// </summary>
	internal sealed class DefineLandingPlaneCommand : FactoryAddinCommand, IUICommand
	{
		public const string COMMAND_STRING = "FACT_LandingPlane";

		public DefineLandingPlaneCommand() : base(AddinCommandFlags.AutoCreateFactoryDocument)
		{
			CommandString = COMMAND_STRING;
		}

		[CommandMethod("FACT", COMMAND_STRING, null, CommandFlags.Redraw)]
		public override void ACADEntryPoint()
		{
			if (Autodesk.Factory.AutoCAD.Addin.AddinCommand.IsExecuteCommandsInsideAB())
			{
				Execute();
			}
		}

		/// <summary>
		/// Returns false when there is no active document, no factory document or no Asset Builder
		/// context. Otherwise IsImport3DModelValid decides.
		/// </summary>
		protected override bool OnCanExecute()
		{
			var nativeDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			if (nativeDocument == null)
			{
				return false;
			}
			var factDocument = FactoryDocument.Find(nativeDocument);
			if (factDocument == null || factDocument.AssetBuilderContext == null)
			{
				return false;
			}
			return AssetBuilderUtil.IsImport3DModelValid(factDocument);
		}

		/// <summary>
		/// Set by OnExecute. NativeDocument throws a null reference if it is read before that.
		/// </summary>
		public FactoryDocument FactDocument{ get; set; }
		
		public Autodesk.AutoCAD.ApplicationServices.Document NativeDocument { get { return FactDocument.NativeDocument; } }

		protected override void OnExecute(FactoryDocument factDocument)
		{
			FactDocument = factDocument;
			// Without an imported model there is nothing to align, and the ribbons are not
			// refreshed.
			if (FactDocument.AssetBuilderContext.Import3DModelID.IsNull)
			{
				return;
			}

			// These defaults are used only when a plane is picked, because PickPlane overwrites
			// them through its out parameters.
			var extents = new Extents3d(Point3d.Origin, Point3d.Origin);
			var normal = Vector3d.ZAxis;
			var pickedPlane = false;
			using (NativeDocument.LockDocument("DefineLandingPlane_Explode3dModel"))
			{
				using (var trans = NativeDocument.TransactionManager.StartTransaction())
				{
					var tobeExplodeIds = new ObjectIdCollection();
					tobeExplodeIds.Add(FactDocument.AssetBuilderContext.Import3DModelID);
					RecursivelyExplodeModel(factDocument.NativeDocument, trans, tobeExplodeIds);
					pickedPlane = PickPlane(trans, out extents, out normal);
					// Aborting rolls back the exploded pieces and the erased originals, so the
					// drawing keeps the unexploded model. Only the extents and normal, which are
					// value types, are kept.
					trans.Abort();
				}
			}

			if (pickedPlane)
			{
				var flipNormal = false;
				var rollback = false;
				// The transform is applied here, before the prompt, so the user judges the result
				// as it already stands.
				var matrix = TransformToLandingPlane(extents, normal, flipNormal);
				var options = AcadPromptUtil.CreatePromptOptions<PromptKeywordOptions>(Resources.MessageForFlipLandingSurfaceDirection, new[]
				{
					"Yes",
					"No"
				}, new[]
				{
					Resources.Yes,
					Resources.No
				}, new[] { 'Y', 'N' });

				// Pressing Enter takes "No", which keeps the transform just applied.
				options.Keywords.Default = "No";
				var res = NativeDocument.Editor.GetKeywords(options);
				if (res.Status == PromptStatus.OK)
				{
					if (res.StringResult == "Yes")
					{
						flipNormal = true;
					}
				}
				else if (res.Status == PromptStatus.Cancel)
				{
					// A status other than OK or Cancel sets neither flag, so the transform stays
					// as applied.
					rollback = true;
				}

				if (flipNormal)
				{
					// Undoes the first transform and applies it again with the normal reversed.
					FlipLandingSurface(extents, normal, matrix);
				}
				else if (rollback)
				{
					// The inverse matrix returns the model to where it stood before the transform.
					AssetBuilderUtil.TransformBlockReference(NativeDocument, FactDocument.AssetBuilderContext.Import3DModelID, matrix.Inverse());
				}
			}

			RibbonUtil.UpdateRibbons();
		}

		/// <summary>
		/// Explodes each block reference or Solid3d in the list, erases the original and appends
		/// the pieces to model space. It then recurses on the new ids, so nesting at any depth is
		/// flattened. Objects of any other class end the recursion.
		/// </summary>
		private void RecursivelyExplodeModel(Autodesk.AutoCAD.ApplicationServices.Document doc, Transaction trans, ObjectIdCollection tobeExplodeIds)
		{
			var bt = (BlockTable)trans.GetObject(doc.Database.BlockTableId, OpenMode.ForWrite);
			var ms = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

			var blockReferenceRXClass = RXObject.GetClass(typeof(BlockReference));
			var solid3DReferenceRXClass = RXObject.GetClass(typeof(Solid3d));
			foreach (ObjectId id in tobeExplodeIds)
			{
				if (!id.IsValid)
					continue;

				// RXClass values are compared for equality, so only objects of exactly these two
				// classes are exploded.
				if (id.ObjectClass != solid3DReferenceRXClass && id.ObjectClass != blockReferenceRXClass)
				{
					continue;
				}

				var entitySet = new DBObjectCollection();
				if (id.ObjectClass == blockReferenceRXClass)
				{
					//Explode nested block references.
					var br = (BlockReference)trans.GetObject(id, OpenMode.ForRead);
					// Explode puts new entities in entitySet and leaves the reference itself in
					// place, which is why it is erased afterwards.
					br.Explode(entitySet);
					// The object was opened for read, so this call upgrades it to make the
					// erase valid.
					br.UpgradeOpen();
					br.Erase();
				}
				else if (id.ObjectClass == solid3DReferenceRXClass)
				{
					//Explode nested solid references.
					var s = (Solid3d)trans.GetObject(id, OpenMode.ForRead);
					s.Explode(entitySet);
					s.UpgradeOpen();
					s.Erase();
				}

				var toBeExpolodedSubEntityIds = new ObjectIdCollection();
				foreach (var entity in entitySet)
				{
					var e = (Entity)entity;
					var newId = ms.AppendEntity(e);
					// Registering the pieces with the transaction lets the caller's Abort roll
					// them back along with the erasures.
					trans.AddNewlyCreatedDBObject(e, true);
					toBeExpolodedSubEntityIds.Add(newId);
				}

				RecursivelyExplodeModel(doc, trans, toBeExpolodedSubEntityIds);
			}
		}

		/// <summary>
		/// Prompts for a single Region or Surface and returns its normal and geometric extents. It
		/// returns false when the prompt does not end in OK, when the class is neither of these
		/// exactly, or when a surface cannot be converted to regions.
		/// </summary>
		private bool PickPlane(Transaction trans, out Extents3d extents, out Vector3d normal)
		{
			extents = new Extents3d(Point3d.Origin, Point3d.Origin);
			normal = Vector3d.ZAxis;

			var promptSelectionOptions = new PromptSelectionOptions();
			promptSelectionOptions.MessageForAdding = Resources.PromptMessageForSelectLandingSurface;
			promptSelectionOptions.AllowDuplicates = false;
			promptSelectionOptions.AllowSubSelections = true;
			promptSelectionOptions.RejectObjectsFromNonCurrentSpace = true;
			promptSelectionOptions.RejectObjectsOnLockedLayers = false;
			promptSelectionOptions.SingleOnly = true;
			// The OR group lets the selection accept objects whose DXF name is Region or Surface.
			var filter = new SelectionFilter(
				new[] { 
					new TypedValue((int)DxfCode.Operator, "<OR"), 
					new TypedValue((int)DxfCode.Start, "Region"),
					new TypedValue((int)DxfCode.Start, "Surface"),
					new TypedValue((int)DxfCode.Operator, "OR>"), 
				});

			var res = NativeDocument.Editor.GetSelection(promptSelectionOptions, filter);
			if (res.Status != PromptStatus.OK)
			{
				return false;
			}

			// With SingleOnly set, only the first item of a successful selection is used.
			var nID = res.Value[0].ObjectId;
			var surfaceClass = RXObject.GetClass(typeof(Surface));
			var regionClass = RXObject.GetClass(typeof(Region));
			if (nID.ObjectClass == surfaceClass || nID.ObjectClass == regionClass)
			{
				if (nID.ObjectClass == regionClass)
				{
					var ent = (Region)trans.GetObject(nID, OpenMode.ForRead);
					normal = ent.Normal;
					extents = ent.GeometricExtents;
					return true;
				}
				else
				{
					var ent = (Surface)trans.GetObject(nID, OpenMode.ForRead);
					try
					{
						// A surface has no single normal, so the normal is taken from the first
						// Region it converts into. If none is a Region, the Z axis default stays
						// in place.
						var regions = ent.ConvertToRegion();
						foreach (var region in regions)
						{
							var r = region as Region;
							if (r != null)
							{
								normal = r.Normal;
								break;
							}
						}
						extents = ent.GeometricExtents;
						return true;
					}
					catch (Autodesk.AutoCAD.Runtime.Exception)
					{
						NativeDocument.Editor.WriteLineMessage(Resources.RejectMessageForSelectLandingSurface);
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Maps the center of the picked extents to the bottom center of the selected block,
		/// turning the negated plane normal into world Z. For example, normal (0,0,1) gives
		/// z=(0,0,-1), y=X×z=(0,1,0) and x=y×z=(-1,0,0), which turns the model 180° about Y. The
		/// matrix is applied at once and returned so the caller can undo it.
		/// </summary>
		private Matrix3d TransformToLandingPlane(Extents3d extents, Vector3d landingPlaneNormal, bool flipNormal)
		{
			var minPt = extents.MinPoint;
			var maxPt = extents.MaxPoint;
			var centerPt = new Point3d((minPt.X + maxPt.X) / 2, (minPt.Y + maxPt.Y) / 2, (minPt.Z + maxPt.Z) / 2);
			var y = Vector3d.YAxis;
			var x = Vector3d.XAxis;
			var z = landingPlaneNormal.Negate();
			if (flipNormal)
			{
				z = z.Negate();
			}

			// When z is parallel to X, the cross product with X would be zero, so Y is used to
			// build the frame.
			if (!z.IsParallelTo(Vector3d.XAxis))
			{
				y = Vector3d.XAxis.CrossProduct(z);
				x = y.CrossProduct(z);
			}
			else
			{
				x = Vector3d.YAxis.CrossProduct(z);
				y = z.CrossProduct(x);
			}

			var bottomCenter = AssetBuilderUtil.GetExtentsBottomCenter(FactDocument.AssetBuilderContext.SelectedBlockExtents);
			// AlignCoordinateSystem maps the frame (centerPt, x, y, z) onto the world axes placed
			// at bottomCenter.
			var matrix = Matrix3d.AlignCoordinateSystem(centerPt, x.GetNormal(), y.GetNormal(), z.GetNormal(), bottomCenter, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
			AssetBuilderUtil.TransformBlockReference(NativeDocument, FactDocument.AssetBuilderContext.Import3DModelID, matrix);

			return matrix;
		}

		/// <summary>
		/// The inverse matrix restores the original placement before the alignment is recomputed
		/// with the flipped normal. The extents therefore refer to the same geometry as the first
		/// time.
		/// </summary>
		private void FlipLandingSurface(Extents3d extents, Vector3d landingPlaneNormal, Matrix3d matrix)
		{
			AssetBuilderUtil.TransformBlockReference(NativeDocument, FactDocument.AssetBuilderContext.Import3DModelID, matrix.Inverse());
			TransformToLandingPlane(extents, landingPlaneNormal, true);
		}
	}
}
