using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
 /// <summary>
 /// This class is intended to overrule default draw of Explicit Path polyline to prevent its drawing when Clash Check is performed.
 /// </summary>
 public class ExplicitPathDraw : DrawableOverrule
 {
  public ExplicitPathDraw()
  {
   // Only polylines carrying this XData application name reach WorldDraw.
   SetXDataFilter("FACT_EXPLICIT_PATH");
  }

  /// <summary>
  /// Default override function for WorldDraw.
  /// </summary>
  public override bool WorldDraw(Drawable drawable, WorldDraw wd)
  {
      // Do not override while dragging.
      if (wd.IsDragging == true)
      {
        // During a drag the path is drawn normally so the user can see what is being moved.
        return base.WorldDraw(drawable, wd);
      }

      // Returning true without calling the base draws nothing; this happens for unsaved entities,
      // other documents and when optimization is off.
      Database db = ((Polyline)drawable).Database;
      if (db == null)
        return true;

      Document doc = AcadApp.DocumentManager.MdiActiveDocument;

      if (doc == null)
        return true;

      // Paths in a database other than the active document's are never drawn.
      if (doc.Database != db)
        return true;

      var fdoc = FactoryDocument.Find(doc);

      // draw the path only when database path analysis option is enabled
      if (fdoc == null || fdoc.Database.IsOptimizationActive == false)
        return true;

      return base.WorldDraw(drawable, wd);
  }
 }
}
