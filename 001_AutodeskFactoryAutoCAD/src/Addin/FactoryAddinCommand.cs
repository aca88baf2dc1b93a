using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using AD = Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.Factory.AutoCAD.Addin
{
    /// <summary>
    /// Base Command that will request a Factory document.
    /// </summary>
    internal abstract class FactoryAddinCommand : AddinCommand
    {
        private readonly AddinCommandFlags CommandFlags;

        protected FactoryAddinCommand() : this(AddinCommandFlags.None)
        {
        }

        protected FactoryAddinCommand(AddinCommandFlags commandFlags)
        {
            this.CommandFlags = commandFlags;
        }

        /// <summary>
        /// Executes using the FactoryDocument for the current drawing.  
        /// </summary>
        /// <remarks>There is no need to override this method.  Just implement <see cref="OnExecute(Autodesk.Factory.AutoCAD.Runtime.Objects.FactoryDocument)" />.</remarks>
        /// <param name="mdiActiveDocument">The current drawing we are running from.</param>
        protected sealed override void OnExecute(AD.Document mdiActiveDocument)
        {
            // Returns null when this drawing has no FactoryDocument.
            var doc = FactoryDocument.Find(mdiActiveDocument);

            // Add a new document if custom command requests it and this drawing has not been added yet
            if (doc == null && CommandFlags.HasFlag(AddinCommandFlags.AutoCreateFactoryDocument))
            {
                // The active document is locked, not mdiActiveDocument. These are the same only
                // while the active drawing does not change. The lock is named after the command.
                using (AD.Core.Application.DocumentManager.MdiActiveDocument.LockDocument(this.InternalName))
                {
                    doc = Runtime.Objects.FactoryDocument.Add(mdiActiveDocument, true);
                }
            }

            // Indicators are hidden only when a document exists, whether it was found or just
            // created.
            if (doc != null && CommandFlags.HasFlag(AddinCommandFlags.HideOptimizationIndicators))
            {
                doc.GetOptimizationContainer().HideIndicators();
            }

            // Return if now the drawing is not found.
            if (doc == null && !CommandFlags.HasFlag(AddinCommandFlags.AlwaysExecute))
                return;

            // The document can be null here only when AlwaysExecute is set, so overrides that use
            // that flag must handle null.
            OnExecute(doc);
        }

        protected abstract void OnExecute(FactoryDocument mdiActiveDocument);
    }
}
