using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    /// <summary>
    /// Keeps the intensity transients a document shows: adds them to the host's transient graphics,
    /// redraws them and takes them all away again.
    /// </summary>
    public abstract class TransientIntensityManager
    {
        private readonly List<IntensityTransient> m_transients = new List<IntensityTransient>();

        protected TransientIntensityManager(FactoryDocument doc)
        {
            FactoryDocument = doc;
        }

        public FactoryDocument FactoryDocument { get; private set; }

        protected Document Document
        {
            get { return FactoryDocument.NativeDocument; }
        }

        /// <summary>
        /// The transients shown, in the order they were added.
        /// </summary>
        protected IEnumerable<IntensityTransient> TransientGraphics
        {
            get { return m_transients; }
        }

        /// <summary>
        /// All viewports (an empty collection).
        /// </summary>
        protected IntegerCollection Viewports
        {
            get { return new IntegerCollection(); }
        }

        protected void AddTransient(IntensityTransient transient)
        {
            m_transients.Add(transient);
            TransientManager.CurrentTransientManager.AddTransient(transient, TransientDrawingMode.DirectShortTerm, 128, Viewports);
        }

        protected void UpdateTransient(IntensityTransient transient)
        {
            TransientManager.CurrentTransientManager.UpdateTransient(transient, Viewports);
        }

        protected void UpdateAllTransients()
        {
            m_transients.ForEach(UpdateTransient);
        }

        /// <summary>
        /// Erases every transient from the view and disposes it.
        /// </summary>
        public virtual void ClearTransients()
        {
            foreach (var transient in m_transients)
            {
                TransientManager.CurrentTransientManager.EraseTransient(transient, Viewports);
                transient.Dispose();
            }
            m_transients.Clear();
        }
    }
}
