using System;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Scripting.Data.Aggregation;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data.Context.Items
{
    /// <summary>
    /// The aggregation script data context item
    /// </summary>
    /// <remarks />
    public class UngroupedAggregationScriptDataContextItem : IScriptDataContextItemWithChangeDetection
    {
        private readonly IContextItemWithUngroupedAggregation _contextItem;

        public string Name { get; }

        public event EventHandler Changed;

        public bool Available => true;

        /// <summary>
        /// Initializes a new instance of the <see cref="UngroupedAggregationScriptDataContextItem" /> class.
        /// </summary>
        /// <param name="name">The script data context item name.</param>
        /// <param name="contextItem">The aggregation context item.</param>
        /// <remarks />
        public UngroupedAggregationScriptDataContextItem(string name, IContextItemWithUngroupedAggregation contextItem)
        {
            Name = name;
            _contextItem = contextItem;
            // Subscribes for the lifetime of this item; Dispose must run to detach the handler,
            // otherwise the context item keeps this instance reachable.
            _contextItem.ChangeDetected += OnContextItemChangeDetected;
        }

        /// <summary>
        /// Creates the script object.
        /// </summary>
        /// <returns>A <see cref="ScriptObjectBase" /> instance.</returns>
        /// <remarks />
        public ScriptObjectBase CreateScriptObject(IScriptExecutionOptionsProvider scriptExecutionOptionsProvider)
        {
            // A new script object is created on every call, and the execution options are not
            // used; all created objects share the same context item.
            return new ScriptUngroupedAggregation(_contextItem);
        }

        private void OnContextItemChangeDetected(IContextItemWithChangeDetection contextItem)
        {
            // The context item argument is dropped; subscribers only learn that something changed
            // and must requery through a script object.
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            _contextItem.ChangeDetected -= OnContextItemChangeDetected;
        }
    }
}
