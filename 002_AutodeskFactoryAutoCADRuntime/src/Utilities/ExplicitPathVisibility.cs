using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using System;
using System.Collections.Generic;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
 /// <summary>
 /// This class is intended to overrule visibility of Explicit Path polyline to prevent its drawing when Clash Check is performed.
 /// </summary>
 public class ExplicitPathVisibility : VisibilityOverrule
 {
  /// <summary>
  /// List of Objects ids of explicit paths that must be shown during clash analyze process
  /// </summary>
  public static IList<ObjectId<Polyline>> MustShowPaths { get { return s_mustShowPaths.Value; } }

  /// <summary>
  /// The filter limits this overrule to polylines tagged with the explicit path XData name.
  /// </summary>
  public ExplicitPathVisibility()
  {
   SetXDataFilter("FACT_EXPLICIT_PATH");
  }

  /// <summary>
  /// Default override function for Visibility.
  /// </summary>
  public override Visibility Visibility(Entity entity)
  {
    var pl = (Polyline)entity;
    Database db = pl.Database;

    // do not override if we must show this path
    if (MustShowPaths.Contains(new ObjectId<Polyline>(pl.Id)))
    {
      // Paths in the must-show list stay visible in every case, even with no active document.
      return Autodesk.AutoCAD.DatabaseServices.Visibility.Default;
    }

    // Entities not yet in a database keep their default visibility.
    if (db == null)
      return Autodesk.AutoCAD.DatabaseServices.Visibility.Default;

    Document doc = AcadApp.DocumentManager.MdiActiveDocument;

    if (doc == null)
      return Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;

    // Paths in drawings other than the active one are hidden.
    if (doc.Database != db)
      return Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;

    FactoryDocument fdoc = FactoryDocument.Find(doc);

    if (fdoc == null)
      return Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;

    // hide the path when database path analysis option is not enabled 
    if (fdoc.Database.IsOptimizationActive == false)
    {
      return Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
    }

    // With optimization active, only paths belonging to jobs selected for analysis are shown.
    if (OperationUtils.IsExplicitPathinAnalyzeSelectedJobs(fdoc.Database, fdoc.ResourceService.FactoryModel.ModelsContainer, new ObjectId<Polyline>(pl.Id)))
      return Autodesk.AutoCAD.DatabaseServices.Visibility.Default;

    return Autodesk.AutoCAD.DatabaseServices.Visibility.Invisible;
  }

  /// <summary>
  /// One shared list for all instances; it is not synchronized, so it should only be changed on the
  /// thread that draws.
  /// </summary>
  private static Lazy<List<ObjectId<Polyline>>> s_mustShowPaths =
    new Lazy<List<ObjectId<Polyline>>>(() => { return new List<ObjectId<Polyline>>(); });
 }
}
