using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Properties;
using Autodesk.Factory.Core.Data.Interfaces;
using System;
using System.Globalization;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
 #region Class MeasureUtilities
 /// <summary>
 /// Static helpers that prompt for two points and report the distance between them, with -1
 /// standing for a cancelled or unfinished measure.
 /// </summary>
 public static class MeasureUtilities 
 {
  #region Private Class Data Member

  /// <summary>
  /// Invalid Measure Value, that can't be a valid result
  /// </summary>
  private const double INVALID_MEASURE_RESULT = -1.0;

  #endregion

  #region Private Methods
  /// <summary>
  /// Get single point from GetPoint process.
  /// </summary>
  /// <param name="opt">The point options</param>
  /// <param name="pt">The output point</param>
  /// <returns>True if select one point successfully, false otherwise</returns>
  private static bool GetSelectPoint(PromptPointOptions opt, out Point3d pt)
  {
   try
   {
    // The flag stays set only while the editor waits for a point, so a second measure request
    // during a prompt cancels it instead of nesting.
    IsMeasuring = true;

    PromptPointResult selectPointResult = AcadApp.DocumentManager.MdiActiveDocument.Editor.GetPoint(opt);
    // The out point must be assigned on every path, so it starts at the origin and is only
    // meaningful when true is returned.
    pt = Point3d.Origin;
    if (selectPointResult.Status == PromptStatus.Cancel)
    {
     return false;
    }
    else if (selectPointResult.Status == PromptStatus.None)
    {
     return false;
    }
    else if (selectPointResult.Status != PromptStatus.OK)
    {
     return false;
    }
    else
    {    
     pt = selectPointResult.Value;
     return true;
    }
   }
   finally
   {
    IsMeasuring = false;
   }
  }
  #endregion

  #region Public Methods
  /// <summary>
  /// when we get INVALID_MEASURE_RESULT, we should cancel the current measure with events updated UI  
  /// IsMeasuring flag can support multiple measure command, i.e. even user ended measure, but 
  /// still click "MEASURE" and ESC, then the app can refresh again.
  /// </summary>
  public static double GetMeasureDistance()
  {
   // A request that arrives while a prompt is still open ends that prompt and reports an invalid
   // result rather than starting a second one.
   if (IsMeasuring)
   {
    CancelMeasure();
    return INVALID_MEASURE_RESULT;
   }

   PromptPointOptions ptStartOptions = new PromptPointOptions(
    String.Format("\n{0}", Resources.SelectStartPoint_Prompt));

   ptStartOptions.AllowNone = true;
   ptStartOptions.AllowArbitraryInput = true;

   Point3d selectStartPoint;
   if (!GetSelectPoint(ptStartOptions, out selectStartPoint))
   {
    return INVALID_MEASURE_RESULT;
   }

   PromptPointOptions ptEndOptions = new PromptPointOptions(
    String.Format("\n{0}", Resources.SelectEndPoint_Prompt));

   ptEndOptions.AllowArbitraryInput = true;
   ptEndOptions.AllowNone = true;
   ptEndOptions.UseBasePoint = true;
   // Using the start point as base draws a dashed rubber-band line from it while the end point is
   // picked.
   ptEndOptions.BasePoint = selectStartPoint;
   ptEndOptions.UseDashedLine = true;

   Point3d selectEndPoint;
   bool ret = GetSelectPoint(ptEndOptions, out selectEndPoint);

   // Writes an empty line so later editor messages start on a fresh line after the prompts.
   EditorExtensions.WriteLineMessage(AcadApp.DocumentManager.MdiActiveDocument.Editor, string.Empty);

   if (!ret)
   {
    return INVALID_MEASURE_RESULT;
   }
   else
   {
    // Distance is always zero or more, so it can never collide with the -1 invalid marker.
    return selectEndPoint.DistanceTo(selectStartPoint);
   }
  }

  /// <summary>
  /// Cancel current measure by sending a line break with SendStringToExecute
  /// </summary>
  public static void CancelMeasure()
  {
   string strESC = "\n";

   if (IsMeasuring)
   {
    // Sending a newline to the command line ends the pending point prompt; the flag is cleared
    // here because the finally block of that prompt may not run before the next request checks it.
    AcadApp.DocumentManager.MdiActiveDocument.SendStringToExecute(strESC, false, false, false);
    IsMeasuring = false;
   }
  }

  /// <summary>
  /// Only show measure result in property values
  /// </summary>
  /// <param name="ICmdCallback">callbacks to report back per interface spec</param>
  public static void PropertyMeasureDistance(ICommandCallbacks ICmdCallback)
  {
   // Starts at zero; an InvalidOperationException before a result reports the invalid result.
   double distance = 0.0;
   try
   {
    distance = GetMeasureDistance();
    // When the user moves the cursor out of the drawing area while measuring, a dead loop occurs.
    // It is difficult to solve the problem from Autocad engine, so we have to workaround it.

   }
   catch (InvalidOperationException opex)
   {
    // Ignore InvalidOperationException like this i.e. Cannot create new command when command in progess.
    distance = INVALID_MEASURE_RESULT;
   }
   finally
   {
    // This line must be coded in finially block.
    string strMsg;
    // Exact comparison is sound here because -1 is only ever returned as the constant itself,
    // never computed.
    if (distance == INVALID_MEASURE_RESULT)
    {
     strMsg = ICmdCallback.InvalidResult;
    }
    else
    {
     // Make sure the analyze result is conformed to the regional processing.
     strMsg = distance.ToString(CultureInfo.CurrentCulture);
    }

    // Done is always called, even after an InvalidOperationException, so the caller is never left
    // waiting.
    ICmdCallback.Done(strMsg);
   }
  }

  /// <summary>
  /// Shared by all documents, since the class is static.
  /// </summary>
  public static bool IsMeasuring { get; set; }

  #endregion
 }
 #endregion Class MeasureUtilities
}
