using System;
using System.Collections.Generic;

namespace Autodesk.Factory.Core.DataModel
{
    /// <summary>Handles the entities of one kind of the factory data model in a host program's drawings.</summary>
    public interface IEntityHandler
    {
    }

    /// <summary>The handlers of a host program, each for the data-model type it handles; the registries are kept by host name.</summary>
    public class EntityHandlerRegistry
    {
        readonly Dictionary<Type, IEntityHandler> m_handlers = new Dictionary<Type, IEntityHandler>();

        public static Dictionary<string, EntityHandlerRegistry> RegistryCache { get; } = new Dictionary<string, EntityHandlerRegistry>();

        /// <summary>The registry of the host the product runs in.</summary>
        public static EntityHandlerRegistry CurrentHostHandlerRegistry { get; set; }

        public void AddHandler(Type entityType, IEntityHandler handler) => m_handlers[entityType] = handler;
    }
}
