using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.EditorExtension
{
    public unsafe sealed partial class RolloverPointMonitorContext
    {
        /// <summary>
        /// The entities under the point, read from the native side once and cached like the snap
        /// modes.
        /// </summary>
        public FullSubentityPath[] GetPickedEntities()
        {
            if (m_pickedEntities == null)
                m_pickedEntities = NativeMethods.InputPointPickedEntities(m_pImp);
            return m_pickedEntities;
        }

        /// <summary>
        /// Wraps each native snap mode without taking ownership of it.
        /// </summary>
        static CustomObjectSnapMode[] GetCustomObjectSnapModes(IntPtr[] modes) =>
            Array.ConvertAll(modes, p => (CustomObjectSnapMode)RXObject.Create(p, false));
    }
}
