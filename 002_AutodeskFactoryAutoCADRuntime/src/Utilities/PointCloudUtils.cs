#region Namespaces

using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.Factory.AutoCAD.Runtime.Objects;

using Autodesk.Factory.AutoCAD.DatabaseExtension;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
#endregion

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
  public static class PointCloudUtils
  {
    #region public methods

    /// <summary>
    /// Get all the point cloud entity in the model space of a database
    /// </summary>
    /// <param name="database">the database, must not be null</param>
    /// <returns>container of object id of point cloud entity</returns>
    public static IList<ObjectId> GetPointCloudsInModelSpace(Database database)
    {
      // Fails when the database is null, since the model space id is looked up before the check.
      return GetPointClouds(database, SymbolUtilityServices.GetBlockModelSpaceId(database));
    }

    /// <summary>
    /// Get all the point cloud entity in a block table record of a database
    /// </summary>
    /// <param name="database">the database, must not be null</param>
    /// <param name="blockTabRecordId">block table record to search</param>
    /// <returns>container of object id of point cloud entity</returns>
    public static IList<ObjectId> GetPointClouds(Database database, ObjectId blockTabRecordId)
    {
      if (null == database)
      {
        throw new ArgumentNullException("database is null");
      }

      // A null block record id is reported as an ArgumentNullException even though ObjectId is a
      // struct.
      if (blockTabRecordId.IsNull)
      {
        throw new ArgumentNullException("blockTabRecordId is null");
      }

      IList<ObjectId> pointCloudsInModelSpace = new List<ObjectId>();
      using (Transaction tran = database.TransactionManager.StartTransaction())
      {
        BlockTableRecord btr = (BlockTableRecord)tran.GetObject(blockTabRecordId, OpenMode.ForRead);

        if (null == btr)
        {
          throw new ApplicationException("Cannot get specified block table record from the given database");
        }

        foreach (ObjectId id in btr)
        {
          // Entities are opened read-only, and only the ids of point clouds are collected.
          var entity = tran.GetObject(id, OpenMode.ForRead) as Entity;

          if (entity is PointCloudEx)
          {
            pointCloudsInModelSpace.Add(id);
          }
        }

        // Committing a read-only transaction ends it without aborting.
        tran.Commit();
      }

      return pointCloudsInModelSpace;
    }

    /// <summary>
    /// Check whether current drawing has attached point cloud
    /// </summary>
    /// <param name="doc">document of current drawing</param>
    /// <returns>true if has at least one point cloud</returns>
    public static bool HasPointCloud(Document doc)
    {
      if (null == doc)
      {
        throw new ArgumentNullException("doc");
      }

      // Checks the document's database, not just its model space.
      return PointCloudInteropUtils.hasPointCloudData(doc.Database);
    }

    #endregion
  }
}
