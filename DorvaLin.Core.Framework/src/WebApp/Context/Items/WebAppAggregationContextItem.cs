using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.WebApp.Interop;
using DorvaLin.Core.Framework.WebApp.Interop.Events;

namespace DorvaLin.Core.Framework.WebApp.Context.Items
{
    /// <summary>
    /// Provides an aggregated collection of mass data object in the WebApp infrastructure.
    /// </summary>
    /// <typeparam name="TContextItem">Type of the context item which is wrapped into the WebApp infrastructure</typeparam>
    public abstract class WebAppAggregationContextItem<TContextItem> : WebAppContextItem<TContextItem>
        where TContextItem : IContextItemWithAggregation
    {
        /// <inheritdoc />
        public override WebAppContextItemType Type => WebAppContextItemType.Aggregation;

        /// <summary>
        /// Whether the aggregation got grouped.
        /// </summary>
        [WebAppInteropObjectProperty("grouped")]
        public abstract bool Grouped { get; }

        /// <inheritdoc />
        public override bool Valid => true;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebAppAggregationContextItem{TContextItem}"/> class.
        /// </summary>
        /// <param name="webAppInteropEventFactory">Factory for creating a new instance of <see cref="IWebAppInteropEvent"/></param>
        /// <param name="name">A name under which is this item stored in the context.</param>
        /// <param name="contextItem">A context item which is wrapped into this instance.</param>
        protected WebAppAggregationContextItem(
            IWebAppInteropEventFactory webAppInteropEventFactory,
            string name,
            TContextItem contextItem)
            : base(webAppInteropEventFactory, name, contextItem)
        {
        }
    }
}
