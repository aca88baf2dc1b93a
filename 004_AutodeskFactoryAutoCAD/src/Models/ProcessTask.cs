using System;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using System.Security;
namespace Autodesk.Factory.AutoCAD.Models
{
    /// <summary>
    /// The ProcessTask managed object refers to the Fact drawing ProcessTask object.
    /// </summary>
    [Wrapper("FactProcessTask")]
    public sealed class ProcessTask : Object
    {
        /// <summary>
        /// The default constructor calls the ProcessTask wrapper constructor with proper parameters.
        /// </summary>
        /// <param name="unmanagedPointer">Pointer to an unmanaged implementation (imp) object.</param>
        /// <param name="autoDelete">Flag indicating whether to call the unmanaged destructor upon ProcessTask reference deletion.</param>
        internal ProcessTask(IntPtr unmanagedPointer, bool autoDelete)
            : base(unmanagedPointer, autoDelete)
        {
            // no-op
        }

        #region Process Time
        /// <summary>
        /// Gets or Sets the process time of a ProcessTask object.
        /// </summary>
        public unsafe double ProcessTime
        {
            get
            {
                // Getters need the task open for read, otherwise NotOpenForRead is thrown.
                return Module1.aso(GetReadEnabledImpObj());
            }
            set
            {
                // Setters need the task open for write, otherwise NotOpenForWrite is thrown and no
                // value is stored.
                Module1.asn(GetWriteEnabledImpObj(), value);
            }
        }
        #endregion
        #region SetupTime Time
        /// <summary>
        /// Gets or Sets the setup time of a ProcessTask object.
        /// </summary>
        public unsafe double SetupTime
        {
            get
            {
                return Module1.asm(GetReadEnabledImpObj());
            }
            set
            {
                Module1.asl(GetWriteEnabledImpObj(), value);
            }
        }
        #endregion
        #region Cost Rate
        /// <summary>
        /// Gets or Sets the cost rate of a ProcessTask object.
        /// </summary>
        public unsafe double CostRate
        {
            get 
            { 
                return Module1.ask(GetReadEnabledImpObj());
            }
            set
            {
                Module1.asj(GetWriteEnabledImpObj(), value);
            }
        }

        #endregion

        /// <summary>
        /// Gets the wrapper implementation object of a ProcessTask object.
        /// </summary>
        internal unsafe FactProcessTask* GetReadEnabledImpObj()
        {
            if (!IsReadEnabled)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForRead);
            }
            // The cast assumes the unmanaged object is a FactProcessTask, which the Wrapper
            // attribute pairs with this class.
            return (FactProcessTask*)UnmanagedObject.ToPointer();
        }
        /// <summary>
        /// Gets the wrapper implementation object of a ProcessTask object.
        /// </summary>
        internal unsafe FactProcessTask* GetWriteEnabledImpObj()
        {
            if (!IsWriteEnabled)
            {
                // An object opened only for read fails here, before any unmanaged setter runs.
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForWrite);
            }
            return (FactProcessTask*)UnmanagedObject.ToPointer();
        }
    }
}
