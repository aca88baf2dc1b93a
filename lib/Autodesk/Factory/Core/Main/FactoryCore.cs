using System;
using System.Collections.Generic;
using Autodesk.Factory.AdSSO;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Events;
using Unity;

namespace Autodesk.Factory.Core.Main
{
    /// <summary>
    /// The services the product's parts share: the container their singletons are registered in and
    /// the messenger that carries named messages between them.
    /// </summary>
    public static partial class FactoryCore
    {
        public static FactoryContainer UnityContainer { get; } = new FactoryContainer();

        public static Messenger Messenger { get; } = new Messenger();

        public static AssetDataService AssetDataService { get; } = new AssetDataService();

        public static BrowserEvents AssetBrowserEvents { get; } = new BrowserEvents();

        public static BrowserEvents ResourceBrowserEvents { get; } = new BrowserEvents();

        public static DialogService DialogService { get; } = new DialogService();

        /// <summary>Who uses the product; the add-in sets it to the sign-in's when it starts.</summary>
        public static IUserIdentity UserIdentity { get; set; }
    }

    /// <summary>The Unity container, with the generic calls the parts make as members of its own.</summary>
    public sealed class FactoryContainer : UnityContainer
    {
        public T Resolve<T>() => UnityContainerExtensions.Resolve<T>(this);

        public IUnityContainer RegisterInstance<T>(T instance) => UnityContainerExtensions.RegisterInstance(this, instance);
    }

    /// <summary>
    /// Carries a message to every colleague that registered for it, in the order they registered;
    /// the parameter goes to callbacks that take one.
    /// </summary>
    public sealed class Messenger
    {
        readonly Dictionary<string, List<Action<object>>> m_callbacks = new Dictionary<string, List<Action<object>>>();

        public void Register(string message, Action callback) => Add(message, parameter => callback());

        public void Register<T>(string message, Action<T> callback) => Add(message, parameter => callback(parameter is T t ? t : default(T)));

        public void NotifyColleagues(string message, object sender = null, object parameter = null)
        {
            if (m_callbacks.TryGetValue(message, out var callbacks))
                foreach (var callback in callbacks.ToArray()) callback(parameter);
        }

        void Add(string message, Action<object> callback)
        {
            if (!m_callbacks.TryGetValue(message, out var callbacks))
                m_callbacks[message] = callbacks = new List<Action<object>>();
            callbacks.Add(callback);
        }
    }
}
