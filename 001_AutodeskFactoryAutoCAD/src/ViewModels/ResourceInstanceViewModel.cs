/*
 * Wraps a single ResourceInstance and reports when it is replaced. Setting ResourceInstance stores
 * the new value and then calls the optional handler with the old and new instances. ToString shows
 * the display name.
 */
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.ViewModels;
using Autodesk.Factory.Models;
using System;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    /// <summary>
    /// View Model class for the ResourceInstance in a Model
    /// </summary>
    internal sealed class ResourceInstanceViewModel
    {
        private ResourceInstance m_instance;

        public ResourceInstanceViewModel()
        {
        }

        public ResourceInstanceViewModel(ResourceInstance instance)
        {
            m_instance = instance;
        }

        public ResourceInstance ResourceInstance
        {
            get
            {
                return m_instance;
            }
            // The handler runs on every set, even when the same instance is set again, and is
            // skipped when no handler is assigned.
            set
            {
                ResourceInstance old = m_instance;
                m_instance = value;

                if (ResourceInstanceModifiedHandler != null)
                {
                    ResourceInstanceModifiedHandler(old, m_instance);
                }
            }
        }

        /// <summary>
        /// The string representation of the instance
        /// </summary>
        public override string ToString()
        {
            // Returns an empty string when no instance is held, for example after the
            // parameterless constructor.
            return ResourceInstance != null ? ResourceInstance.DisplayName : string.Empty;
        }

        public Action<ResourceInstance, ResourceInstance> ResourceInstanceModifiedHandler
        {
            get;
            set;
        }
    }
}
