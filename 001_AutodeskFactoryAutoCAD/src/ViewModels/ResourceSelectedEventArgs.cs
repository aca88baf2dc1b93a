using System;
using Autodesk.Factory.Models;


namespace Autodesk.Factory.AutoCAD.ViewModels
{
    /// <summary>
    /// The resource was selected
    /// </summary>
    internal sealed class ResourceSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// The selected resource
        /// </summary>
        public ResourceInstance ResourceInstance { get; private set; }

        /// <summary>
        /// The instance is stored as given, and null is not rejected.
        /// </summary>
        internal ResourceSelectedEventArgs(ResourceInstance resourceInstance)
        {
            ResourceInstance = resourceInstance;
        }
    }
}
