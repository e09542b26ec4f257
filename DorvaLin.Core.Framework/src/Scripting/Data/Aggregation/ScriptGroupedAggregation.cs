/*
 * Lets scripts run a grouped aggregation either directly through the get method or by iterating it
 * asynchronously. GetAsync awaits the context item's aggregation, throws a ScriptException on a
 * null result, and maps each group to a ScriptGroupResult. GetEnumerable gives each enumerator a
 * lazy wrapper around GetAsync, which MoveNextAsync awaits before advancing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Collection;
using VelreRa.Util;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Aggregation;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Interop.Iteration;

namespace DorvaLin.Core.Framework.Scripting.Data.Aggregation
{
    /// <summary>
    /// A script object representing an item that can create an aggregation by groups
    /// </summary>
    /// <remarks />
    public class ScriptGroupedAggregation : ScriptObjectBase, IAsyncIterableScriptObject
    {
        private readonly IContextItemWithGroupedAggregation _contextItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptGroupedAggregation" /> class.
        /// </summary>
        /// <param name="contextItem">The aggregation context item.</param>
        /// <remarks />
        public ScriptGroupedAggregation(IContextItemWithGroupedAggregation contextItem)
        {
            _contextItem = contextItem;
        }

        /// <summary>
        /// Each GetEnumerator call builds a new enumerator with its own lazy wrapper, so every
        /// enumeration requests the aggregation again.
        /// </summary>
        private class LazyAggregationEnumerable : IAsyncEnumerable
        {
            private readonly Func<Task<IEnumerable<ScriptGroupResult>>> _enumerableFactory;

            public LazyAggregationEnumerable(Func<Task<IEnumerable<ScriptGroupResult>>> enumerableFactory)
            {
                _enumerableFactory = enumerableFactory;
            }

            public IAsyncEnumerator GetEnumerator()
            {
                return new LazyAggregationEnumerator(new AsyncLazy<System.Collections.IEnumerator>(CreateEnumeratorAsync));
            }

            private class LazyAggregationEnumerator : IAsyncEnumerator
            {
                private readonly AsyncLazy<System.Collections.IEnumerator> _lazyEnumerator;

                public object Current => GetCurrent();

                public LazyAggregationEnumerator(AsyncLazy<System.Collections.IEnumerator> lazyEnumerator)
                {
                    _lazyEnumerator = lazyEnumerator;
                }

                public async Task<bool> MoveNextAsync()
                {
                    // Awaits the lazily created inner enumerator, then advances it; because the
                    // groups come from a LINQ Select, each ScriptGroupResult is built when
                    // MoveNext reaches it.
                    return (await _lazyEnumerator.Value).MoveNext();
                }

                private object GetCurrent()
                {
                    // Before the inner enumerator exists, Current yields null instead of waiting
                    // for the aggregation.
                    if (!_lazyEnumerator.IsValueCreated)
                    {
                        return null;
                    }

                    if (!_lazyEnumerator.TryGetCreatedValue(out System.Collections.IEnumerator enumerator))
                    {
                        return null;
                    }

                    return enumerator.Current;
                }
            }

            private async Task<System.Collections.IEnumerator> CreateEnumeratorAsync()
            {
                return (await _enumerableFactory()).GetEnumerator();
            }
        }

        [ScriptObjectMethod("get")]
        public async Task<IEnumerable<ScriptGroupResult>> GetAsync()
        {
            // Passing CancellationToken.None means a script call cannot cancel the aggregation
            // once it has started.
            ICoreGroupedAggregation aggregation = await _contextItem.AggregateGroupedAsync(CancellationToken.None);
            if (aggregation == null)
            {
                throw new ScriptException("Aggregation returned invalid result.");
            }

            // Select is deferred, so result objects are created during enumeration, and
            // enumerating the returned sequence twice creates new ScriptGroupResult instances each
            // time.
            return aggregation.GetGroups(CoreGroupedAggregationListingOptions.None)
                .Select(groupedValue => new ScriptGroupResult(_contextItem, groupedValue));
        }

        public IAsyncEnumerable GetEnumerable()
        {
            return new LazyAggregationEnumerable(GetAsync);
        }
    }
}
