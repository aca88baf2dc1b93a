/*
 * Wraps native Factory objects so managed callers can read and change their linked lists.
 * ProcessProductRefs lists and appends the product refs of one ProcessProduct, and
 * OperationForProcessStation lists the operations of one ProcessStation. Each read turns a native
 * list into an array of typed ObjectIds through ObjectIdCollection.AsArray, passing the owning
 * native object along with the list.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using Autodesk.Factory.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Models
{
  public class ProcessProductRefs
  {
    /// <summary>
    /// Set once by the constructor and never null afterwards, so the members don't check it again.
    /// </summary>
    private ProcessProduct m_processProduct;

    public ProcessProductRefs(ProcessProduct processProduct)
    {
      if (processProduct == null)
        throw new ArgumentNullException("processProduct");

      m_processProduct = processProduct;
    }

    public ObjectId<ProcessProductRef>[] Items
    {
      get
      {
        ObjectId<ProcessProductRef>[] value = null;
        // The transaction exists only to open the object. It is committed once the native list
        // has been read.
        using (Transaction t = m_processProduct.Id.Database.TransactionManager.StartTransaction())
        {
          // Wake up object.
          ObjectId objId = m_processProduct.Id;
          objId.GetObject(OpenMode.ForRead);

          unsafe
          {
            // The read-enabled pointer is taken only after GetObject has opened the object inside
            // the transaction.
            FactProcessProduct* pImpObj = m_processProduct.GetReadEnabledImpObj();
            value = ObjectIdCollection.AsArray<ProcessProductRef>(NativeMethods.GetProductRefs(pImpObj), (AcDbObject*)pImpObj);
            t.Commit();
          }
        }
        return value;
      }
    }

    public void Add(ProcessProductRef factoryProductRef)
    {
      if (factoryProductRef == null)
        throw new ArgumentNullException("factoryProductRef");

      unsafe
      {
        FactProcessProductRef* pFactoryProductRef = factoryProductRef.GetWriteEnabledImpObj();
        // Both objects are made write-enabled before the native call links the ref to the product;
        // unlike Items, this method starts no transaction of its own.
        NativeMethods.AddProductRef(m_processProduct.GetWriteEnabledImpObj(), pFactoryProductRef);
      }
    }
  }

  public class OperationForProcessStation
  {
    private ProcessStation m_processStation;

    public OperationForProcessStation(ProcessStation processStation)
    {
      if (processStation == null)
        throw new ArgumentNullException("processStation");

      m_processStation = processStation;
    }

    /// <summary>
    /// Returns collection of operations
    /// </summary>
    public ObjectId<ProcessStationOperation>[] Operations
    {
      get
      {
        unsafe
        {
          // Unlike Items, this getter opens no transaction and takes the read-enabled pointer
          // directly.
          FactProcessStation* pStation = this.m_processStation.GetReadEnabledImpObj();
          return ObjectIdCollection.AsArray<ProcessStationOperation>(NativeMethods.GetStationOperations(pStation), (AcDbObject*)pStation);
        }
      }
    }
  }
}
