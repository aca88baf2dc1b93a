/*
 * Wraps a PointCloudEx entity given at construction and implements the disposable pattern around
 * it. The public Dispose routes to the virtual Dispose(bool) with true, then suppresses
 * finalization.
 */
using System;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;

namespace Autodesk.Factory.AutoCAD.DatabaseExtension
{
    #pragma warning disable CA1060

    public partial class PointCloudInteropUtils : IDisposable
    {
        /// <summary>
        /// Entity supplied by the caller; the constructor stores the reference exactly as passed.
        /// </summary>
        PointCloudEx m_pcEntity;
       
        public PointCloudInteropUtils(PointCloudEx pcEntity) 
        {
            m_pcEntity = pcEntity;
        }

        public void Cleanup()
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void
        Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            // Passing true marks an explicit call, so overrides of Dispose(bool) can release
            // managed state too.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
