using System;
using System.Runtime.CompilerServices;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.WebApp.Interop;
using DorvaLin.Core.Framework.WebApp.Interop.Callbacks;
using DorvaLin.Core.Framework.WebApp.Interop.Events;

namespace DorvaLin.Core.Framework.WebApp.Context.Items
{
    /// <summary>
    /// Wraps an instance of <see cref="IContextItem"/>.
    /// </summary>
    /// <typeparam name="TContextItem">Type of the context item</typeparam>
    public abstract class WebAppContextItem<TContextItem> : IWebAppContextItem, IWebAppAutoInteropObject
        where TContextItem : IContextItem
    {
        private readonly IWebAppInteropEvent _invalidatedEvent;

        /// <inheritdoc />
        [WebAppInteropObjectProperty("type")]
        public abstract WebAppContextItemType Type { get; }

        /// <summary>
        /// Wrapped context item.
        /// </summary>
        protected TContextItem ContextItem { get; }

        /// <inheritdoc />
        [WebAppInteropObjectProperty("name")]
        public string Name
        {
            get;
        }

        /// <inheritdoc />
        public abstract bool Valid { get; }

        /// <inheritdoc />
        public event EventHandler Invalidated;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebAppContextItem{TContextItem}"/> class.
        /// </summary>
        /// <param name="webAppInteropEventFactory">Factory for creating a new instance of <see cref="IWebAppInteropEvent"/></param>
        /// <param name="name">A name under which is this item stored in the context.</param>
        /// <param name="contextItem">A context item which is wrapped into this instance.</param>
        protected WebAppContextItem(
            IWebAppInteropEventFactory webAppInteropEventFactory,
            string name,
            TContextItem contextItem)
        {
            Name = name;
            ContextItem = contextItem;
            // Each wrapper owns its own interop event, and Unload releases it.
            _invalidatedEvent = webAppInteropEventFactory.Create();
        }

        /// <inheritdoc />
        [WebAppInteropObjectMethod("onInvalidate")]
        public IWebAppInteropEventRegistration OnInvalidate(WebAppInteropCallback callback)
        {
            return _invalidatedEvent.RegisterCallback(callback);
        }

        /// <summary>
        /// Web page callbacks fire first, then .NET subscribers to Invalidated. WebAppContext calls
        /// this on the main thread.
        /// </summary>
        public void TriggerInvalidated()
        {
            _invalidatedEvent.Trigger();
            Invalidated?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc />
        public virtual void Unload()
        {
            _invalidatedEvent.Unload();
        }
    }
}
