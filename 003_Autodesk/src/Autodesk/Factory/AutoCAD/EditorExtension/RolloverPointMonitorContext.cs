/*
 * Exposes the state of one native input point to event handlers through read-only properties, each
 * of which queries the native object on every read. The custom object snap mode lists work
 * differently: each is built once on first request and cached in a field, so later calls return
 * the same array. Disposal only clears the native pointer.
 */
using System;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using System.Runtime.InteropServices;

#pragma warning disable CA1060 // Move pinvokes to native methods class
namespace Autodesk.Factory.AutoCAD.EditorExtension
{
    public unsafe sealed partial class RolloverPointMonitorContext : IDisposable
    {
        /// <summary>
        /// Native input point passed in by the caller; this class does not free it, and CleanUp
        /// only sets it to null.
        /// </summary>
        AcEdInputPoint* m_pImp;

        Curve3d[] m_alignmentPaths;
        CustomObjectSnapMode[] m_customOsnapModes;
        CustomObjectSnapMode[] m_customOsnapModeOverrides;

        FullSubentityPath[] m_pickedEntities;
        FullSubentityPath[] m_keyEntities;

        internal RolloverPointMonitorContext(AcEdInputPoint* @params)
        {
            m_pImp = @params;
        }

        void CleanUp()
        {
            m_pImp = null;
        }

        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                CleanUp();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public Document Document
        {
            get
            {
                return null;
            }
        }
        
        /// <summary>
        /// Each read creates a new managed wrapper around the native draw context pointer; false is
        /// passed to RXObject.Create as its auto-delete flag.
        /// </summary>
        public ViewportDraw DrawContext => (ViewportDraw)
            RXObject.Create(new IntPtr((void*)NativeMethods.InputPointDrawContext(m_pImp)), false);

        public bool PointComputed
        { 
            [return: MarshalAs(UnmanagedType.U1)]
            get => NativeMethods.InputPointComputed(m_pImp); 
        }
    
        public PointHistoryBits History => (PointHistoryBits)NativeMethods.InputPointHistory(m_pImp);

        public ObjectSnapMasks ObjectSnapMask => NativeMethods.InputPointObjectSnapMask(m_pImp);
      
        public ObjectSnapMasks ObjectSnapOverrides => NativeMethods.InputPointObjectSnapOverrides(m_pImp);
      
        /// <summary>
        /// Each read copies the tool tip into a new managed string from the native character
        /// pointer.
        /// </summary>
        public string ToolTipText => new string(NativeMethods.InputPointToolTipString(m_pImp));

        public CustomObjectSnapMode[] GetCustomObjectSnapModes()
        {
            // A null field means the list has not been fetched yet; the converted array is then
            // stored so repeat calls skip the native query.
            if (m_customOsnapModes == null)
            {
                m_customOsnapModes =
                    GetCustomObjectSnapModes(NativeMethods.InputPointCustomObjectSnapModes(m_pImp));
            }
            return m_customOsnapModes;
        }

        public CustomObjectSnapMode[] GetCustomObjectSnapOverrides()
        {
            if (m_customOsnapModeOverrides == null)
            {
                m_customOsnapModeOverrides =
                    GetCustomObjectSnapModes(NativeMethods.InputPointCustomObjectSnapOverrides(m_pImp));
            }
            return m_customOsnapModeOverrides;
        }
    }

}
