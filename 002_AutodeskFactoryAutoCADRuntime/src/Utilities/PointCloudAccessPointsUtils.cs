#region Namespaces

using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.Factory.AutoCAD.Runtime.Objects;

using System.IO;
using Autodesk.Factory.AutoCAD.DatabaseExtension;

using Autodesk.AutoCAD.ApplicationServices;
using System.Drawing;
using Autodesk.AutoCAD.Colors;

#endregion

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
  /// <summary>
  /// Checks and queries on point clouds and their scans, plus mapping selection markers back to
  /// scan ids.
  /// </summary>
  public static class PointCloudAccessPointsUtils
  {
    #region Check Point Cloud

    /// <summary>
    /// Check whether point cloud object is in the model space of current drawing
    /// </summary>
    /// <param name="pcEntity"> PointCloudEx entity</param>
    /// <returns>true if point cloud is in model space.</returns>
    public static bool IsPointCloudInModelSpace(PointCloudEx pcEntity)
    {
      if (null == pcEntity)
      {
        throw new ArgumentNullException("pcEntity");
      }

      if (null == pcEntity.Database)
      {
        return false;
      }

      // True only when the owner block is the model space of the cloud's own database.
      return (pcEntity.BlockId == SymbolUtilityServices.GetBlockModelSpaceId(pcEntity.Database));
    }

    /// <summary>
    /// Check whether point cloud entity is suitable to create a path
    /// </summary>
    /// <param name="pcEntity">point cloud</param>
    /// <returns>true if passing checking</returns>
    public static bool IsPointCloudSuitable(PointCloudEx pcEntity)
    {
      if (null == pcEntity)
      {
        throw new ArgumentNullException("pcEntity is null");
      }

      // A cloud that is not yet in a database is never suitable.
      if (null == pcEntity.Database)
      {
        return false;
      }

      // Not RCP point cloud
      if (!IsRCPPointCloud(pcEntity))
      {
        return false;
      }

      // Not in model space of current drawing
      if (!IsPointCloudInModelSpace(pcEntity))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Check whether point cloud is RCP
    /// </summary>
    /// <param name="pcEntity">point cloud object</param>
    /// <returns>true if this point cloud is RCP</returns>
    public static bool IsRCPPointCloud(PointCloudEx pcEntity)
    {
      if (null == pcEntity)
      {
        throw new ArgumentNullException("pcEntity");
      }

      // The comparison ignores case, so ".rcp" also counts.
      return string.Equals(Path.GetExtension(pcEntity.ActiveFileName),
          ".RCP", StringComparison.CurrentCultureIgnoreCase);
    }

    /// <summary>
    /// Check whether the RCC file exist. In 24.3, scan/path match algorithm
    /// has changed. Both RCP and RCC are used now. If there's no
    /// corresponding RCC, we shouldn't create a path for the cloud.
    /// </summary>
    /// <param name="strScanPath">point cloud file path</param>
    /// <returns>true if RCC file exist.</returns>
    public static bool IsRCCFileExist(string strScanPath)
    {
      // Looks for a file with the same name and folder but the .RCC extension, for example
      // scans/a.rcp becomes scans/a.RCC.
      return File.Exists(Path.Combine(Path.GetDirectoryName(strScanPath),
                    Path.GetFileNameWithoutExtension(strScanPath) + ".RCC"));
    }
    #endregion

    #region Get Point Cloud Sub Scans

    /// <summary>
    /// Get the list of sub scan origins from point cloud. The origins are transformed by
    /// the ecs of point cloud.
    /// </summary>
    /// <param name="pcEntity">point cloud entity</param>
    /// <returns>list of origins of given point cloud</returns>
    public static Point3dCollection GetValidSubScanOrigins(PointCloudEx pcEntity)
    {
      if (null == pcEntity)
      {
        throw new ArgumentNullException("pcEntity");
      }

      IList<PointCloudItem> subScans = GetValidSubScans(pcEntity, true);
      // Returns null rather than an empty collection when there are no scans.
      if (null == subScans || 0 == subScans.Count)
      {
        return null;
      }

      Point3dCollection pts = new Point3dCollection();
      foreach (PointCloudItem item in subScans)
      {
        // Scan origins come in the cloud's own coordinates and are moved into world space by the
        // entity transform.
        Point3d origin = PointCloudInteropUtils.GetScanOrigin(pcEntity, item.Guid).TransformBy(pcEntity.Ecs);
        pts.Add(origin);
      }
  
      return pts;
    }

    /// <summary>
    /// Get the sub scans(item) from point cloud object. 
    /// </summary>
    /// <param name="pcEntity">point cloud entity</param>
    /// <param name="bVisibleOnly">set True to get visible item only</param>
    /// <returns>a valid sub scan items from point cloud. The item does not contain a "TopScan" object</returns>
    public static IList<PointCloudItem> GetValidSubScans(PointCloudEx pcEntity, bool bVisibleOnly)
    {
      if (null == pcEntity)
      {
        throw new ArgumentNullException("pcEntity");
      }

      List<PointCloudItem> list = new List<PointCloudItem>();

      // Only scan and subscan items are kept; other categories are skipped.
      foreach (PointCloudItem item in pcEntity.getPointCloudDataList())
      {
        if (item.CategoryId == PointCloudItemType.Subscan || item.CategoryId == PointCloudItemType.Scan)
        {
          // If user doesn't want unvisible scans or scans, for example, hidden from "PCVIEWMODE" command.
          if (bVisibleOnly && item.Visibility) 
          {
              list.Add(item);   
          }
          else if (!bVisibleOnly)
          {
              list.Add(item);
          }        
        }
      }

      return list;
    }

    public static string GetValidScanGuidByGsMarker(PointCloudEx pcEntity, int iGsMarker)
    {
      // Markers are numbered from SelectionMarkerBase, so marker 1002 becomes index 2 in the
      // visible scan list.
      iGsMarker -= SelectionMarkerBase;
      IList<PointCloudItem> subScans = GetValidSubScans(pcEntity, true);
      if (null == subScans || 0 == subScans.Count)
      {
        return null;
      }
      // The index must fall within the same list that produced the markers; anything else throws.
      if ((iGsMarker < 0) || (iGsMarker >= subScans.Count))
      {
        throw new ArgumentOutOfRangeException("iGsMarker");
      }

      return subScans[iGsMarker].Guid;
    }

    public static int SelectionMarkerBase { get { return 1000; } }

    #endregion
  }
}
