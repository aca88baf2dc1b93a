/*
 * Previews inserting one vertex near the end of a polyline by dragging a clone while the stored
 * polyline stays unchanged. Sampler turns each new cursor point into PickedPoint. Update inserts
 * PickedPoint before the clone's last vertex on its first call and moves that same vertex on later
 * calls. The Ok keyword finishes with PickedPoint null, and cancel or empty input cancels.
 */
#region Namespaces

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Runtime.Properties;

#endregion

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
 public sealed class PolylineInsertPointJig : EntityJig
 {
  private Point3d m_startPoint;
  private Point3d m_firstPoint;
  private Point3d m_lastPoint;
  private Point3d m_lastButOnePoint;

  private ObjectId<Polyline> m_basePolylineId;

  private bool m_pickPointAdded;

  public PolylineInsertPointJig(ObjectId<Polyline> basePolyline)
   : base((Polyline)basePolyline.Use(pl => pl.Clone()))
  {
   m_basePolylineId = basePolyline;
   // The last vertex is the rubber-band base point, and the constructor reads index
   // NumberOfVertices - 2, so the polyline needs at least two vertices.
   m_startPoint = m_basePolylineId.Use(pl => pl.GetPoint3dAt(pl.NumberOfVertices - 1));
   m_firstPoint = m_basePolylineId.Use(pl => pl.GetPoint3dAt(0));
   m_lastButOnePoint = m_basePolylineId.Use(pl => pl.GetPoint3dAt(pl.NumberOfVertices - 2));
   m_lastPoint = m_startPoint;

   // HIDDEN2 is applied only when the drawing defines it; otherwise the clone keeps its own
   // linetype.
   if (SymbolTableUtils.HasLineType(basePolyline.Database, PREVIEW_LINE_TYPE_NAME))
   {
    this.Entity.Linetype = PREVIEW_LINE_TYPE_NAME;
   }
  }

  public Point3d? PickedPoint { get; private set; }

  private readonly string PREVIEW_LINE_TYPE_NAME = "HIDDEN2";

  protected override SamplerStatus Sampler(JigPrompts prompts)
  {
   JigPromptPointOptions jigOpts = AcadPromptUtil.CreatePromptOptions<JigPromptPointOptions>(
    Resources.PickInsertPoint,
    new string[] { "Ok" },
    new string[] { Resources.OK },
    new char[] { 'O' });

   jigOpts.UserInputControls = (UserInputControls.Accept3dCoordinates
                | UserInputControls.NoZeroResponseAccepted
                | UserInputControls.NoNegativeResponseAccepted
                | UserInputControls.NullResponseAccepted
                | UserInputControls.GovernedByOrthoMode);

   jigOpts.UseBasePoint = true;
   jigOpts.BasePoint = m_startPoint;
   jigOpts.AppendKeywordsToMessage = true;

   Point3d curPoint;
   PromptPointResult ppr = prompts.AcquirePoint(jigOpts);
   curPoint = ppr.Value;

   // Ok clears PickedPoint, so a later Update leaves the clone unchanged.
   if ((ppr.Status == PromptStatus.Keyword) && (ppr.StringResult == "Ok"))
   {
    PickedPoint = null;
    return SamplerStatus.OK;
   }
   else
   if (ppr.Status == PromptStatus.Cancel || ppr.Status == PromptStatus.None)
   {
    PickedPoint = null;
    return SamplerStatus.Cancel;
   }
   else
   {
    // A point on the last or last-but-one vertex would give a zero-length segment, so it is
    // ignored.
    if (curPoint == m_lastPoint || curPoint == m_lastButOnePoint)
    {
     return SamplerStatus.NoChange;
    }
    else
    {
     // Repeating the current pick returns NoChange, which avoids a redundant Update.
     if (PickedPoint.HasValue && PickedPoint == curPoint)
     {
      return SamplerStatus.NoChange;
     }
     else
     {
      PickedPoint = curPoint;
      return SamplerStatus.OK;
     }
    }
   }
  }

  protected override bool Update()
  {
   if (!PickedPoint.HasValue)
   {
    return true;
   }

   Polyline pl = (Polyline)this.Entity;
   // With four vertices (0 to 3), the first call inserts at index 3 and the old last vertex moves
   // to index 4. Later calls reset index NumberOfVertices - 2 = 3, so only one vertex is ever
   // added. Z is dropped.
   if (!m_pickPointAdded)
   {
    pl.AddVertexAt(pl.NumberOfVertices - 1,
     new Point2d(PickedPoint.Value.X, PickedPoint.Value.Y),
     0, 0, 0);
    m_pickPointAdded = true;
   }
   else
   {
    pl.SetPointAt(pl.NumberOfVertices - 2, new Point2d(PickedPoint.Value.X, PickedPoint.Value.Y));
   }

   return true;
  }
 }
}
