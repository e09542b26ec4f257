using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Aggregation;
using DorvaLin.Core.Framework.Scripting.Data.Values;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data.Aggregation
{
    /// <summary>
    /// A script object representing an item that can create an aggregation
    /// </summary>
    /// <remarks />
    public class ScriptUngroupedAggregation : ScriptObjectBase, IScriptAggregation
    {
        [ScriptObjectProperty("_metadata")]
        public object Metadata => this;
        private readonly IContextItemWithUngroupedAggregation _contextItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptUngroupedAggregation" /> class.
        /// </summary>
        /// <param name="contextItem">The aggregation context item.</param>
        /// <remarks />
        public ScriptUngroupedAggregation(IContextItemWithUngroupedAggregation contextItem)
        {
            _contextItem = contextItem;
        }

        [ScriptObjectMethod("get")]
        public async Task<object> GetAsync()
        {
            ICoreUngroupedAggregation aggregation = await _contextItem.AggregateUngroupedAsync(
                CancellationToken.None);
            if (aggregation == null)
            {
                throw new ScriptException("Aggregation returned invalid result.");
            }

            // The raw aggregated value is converted to a script value on each call, and a new
            // aggregation runs each time.
            return new ScriptCoreAggregatedValueGetter(aggregation.Value).GetObjectValue();
        }

        /// <summary>
        /// Creates the items context item.
        /// </summary>
        /// <remarks />
        public IMassDataContextItem CreateItemsContextItem()
        {
            // Returns null when the source cannot be cloned or the clone is not mass data, so
            // callers must handle null.
            return (_contextItem.SourceContextItem as ICloneableContextItem)?.Clone() as IMassDataContextItem;
        }
    }
}
