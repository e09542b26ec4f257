/*
 * Exposes a set of data objects to scripts, both as a target for aggregate calls and as an async
 * iterable. The count, average, max, min and sum script methods all go through one helper, which
 * requires the wrapped enumerator to support aggregation. Iteration builds a fresh paged
 * enumerator on each call and wraps each underlying object in a script data object only when it is
 * read. Enumeration of mass data is capped by a configurable limit. The fields requested for each
 * page come from the execution options, looked up by this object's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Aggregation;
using DorvaLin.Core.Framework.Data.Enumeration;
using DorvaLin.Core.Framework.Scripting.Data.Field;
using DorvaLin.Core.Framework.Scripting.Data.Values;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.Interop.Iteration;
using DorvaLin.Core.Framework.Scripting.Permission;
using LorleRix.DomainEntity;

using VelreRa.Collection;

using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Scripting.Data
{
    public class ScriptCoreMassData : ScriptObjectBase, IAsyncIterableScriptObject, VelreRa.Collection.IAsyncEnumerable
    {
        /// <summary>
        /// With the default limit of 100, one page of 101 objects holds every object a capped
        /// enumeration can read, including the extra object whose arrival raises the limit error.
        /// </summary>
        private const int PAGE_SIZE = 101;
        /// <summary>
        /// Fallback cap used when the configuration gives no scripting mass data limit; it applies
        /// only to mass data context items.
        /// </summary>
        private const int ENUMERATION_LIMIT = 100;

        private readonly IScriptPermissionOwnerFactory _scriptPermissionOwnerFactory;
        private readonly IContextItemWithDataObjectEnumerator _coreDataObjectEnumerable;
        private readonly IDefinitionRepository _definitionRepository;
        private readonly IScriptExecutionOptionsProvider _scriptExecutionOptionsProvider;
        /// <summary>
        /// Key used to look up, in the execution options, which fields scripts need loaded for this
        /// data set during enumeration.
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// Resolved on every read, and throws a ScriptException when the data has no single object
        /// type or its definition is not found.
        /// </summary>
        [ScriptObjectProperty("type")]
        public ScriptObjectTypeDefinition Type => GetObjectTypeDefinition();

        public ScriptCoreMassData(
            IScriptPermissionOwnerFactory scriptPermissionOwnerFactory,
            IDefinitionRepository definitionRepository,
            IScriptExecutionOptionsProvider scriptExecutionOptionsProvider,
            IContextItemWithDataObjectEnumerator coreDataObjectEnumerable,
            string name)
        {
            _scriptPermissionOwnerFactory = scriptPermissionOwnerFactory;
            _definitionRepository = definitionRepository;
            _scriptExecutionOptionsProvider = scriptExecutionOptionsProvider;
            _coreDataObjectEnumerable = coreDataObjectEnumerable;
            _name = name;
        }

        [ScriptObjectMethod("count")]
        public async Task<object> CountAsync()
        {
            // Counts by aggregating over the Gguid field, so the script passes no field argument.
            return await AggregateAsync(FieldNames.Gguid, AggregationFunction.Count);
        }

        [ScriptObjectMethod("average")]
        public async Task<object> AverageAsync(IScriptFieldDefinition field)
        {
            // A null field passes a null name, which the helper rejects with a ScriptException;
            // the same holds for max, min and sum.
            return await AggregateAsync(field?.FieldName, AggregationFunction.Average);
        }

        [ScriptObjectMethod("max")]
        public async Task<object> MaxAsync(IScriptFieldDefinition field)
        {
            return await AggregateAsync(field?.FieldName, AggregationFunction.Max);
        }

        [ScriptObjectMethod("min")]
        public async Task<object> MinAsync(IScriptFieldDefinition field)
        {
            return await AggregateAsync(field?.FieldName, AggregationFunction.Min);
        }

        [ScriptObjectMethod("sum")]
        public async Task<object> SumAsync(IScriptFieldDefinition field)
        {
            return await AggregateAsync(field?.FieldName, AggregationFunction.Sum);
        }

        private async Task<object> AggregateAsync(FieldName fieldName, AggregationFunction aggregationFunction)
        {
            // Checked before the field name, so an unsupported data source reports this error even
            // when the field is also missing.
            if (!(_coreDataObjectEnumerable is IMassDataContextItemWithAggregation aggregationItem))
            {
                throw new ScriptException("Context item does not support aggregation.");
            }

            if (fieldName == null)
            {
                throw new ScriptException("Invalid aggregation field name.");
            }

            // Passing a default token means scripts cannot cancel the load.
            ICoreUngroupedAggregation aggregationResult = await aggregationItem.LoadAggregationAsync(fieldName, aggregationFunction, default(CancellationToken));

            if (aggregationResult == null)
            {
                throw new ScriptException("Aggregation returned invalid result.");
            }

            // The raw aggregated value is converted into a script-facing value by the getter.
            return new ScriptCoreAggregatedValueGetter(aggregationResult.Value).GetObjectValue();
        }

        /// <summary>
        /// The object is its own enumerable; each GetEnumerator call starts an independent
        /// enumeration.
        /// </summary>
        public VelreRa.Collection.IAsyncEnumerable GetEnumerable()
        {
            return this;
        }

        public VelreRa.Collection.IAsyncEnumerator GetEnumerator()
        {
            // Null means no cap; only mass data context items get a limit, taken from
            // configuration or else the default of 100.
            int? enumerationLimit = null;

            if (_coreDataObjectEnumerable is IMassDataContextItem)
            {
                enumerationLimit = _definitionRepository.Configuration.ScriptingMassDataLimit ?? ENUMERATION_LIMIT;                
            }

            var enumerationOptions = new CoreDataObjectEnumerationOptions
            {
                PageSize = PAGE_SIZE
            };

            // When the options list no fields for this name, RequiredFieldNames is left unset.
            if (_scriptExecutionOptionsProvider.Options.TryGetContextItemFields(_name, out IReadOnlyCollection<FieldName> fieldNames))
            {
                enumerationOptions.RequiredFieldNames = fieldNames;
            }

            return new AsyncCoreDataObjectEnumerator(_scriptPermissionOwnerFactory, _scriptExecutionOptionsProvider, _coreDataObjectEnumerable.CreateEnumerator(enumerationOptions), enumerationLimit);
        }

        private ScriptObjectTypeDefinition GetObjectTypeDefinition()
        {
            var objectTypeEnumeration = _coreDataObjectEnumerable as IMassDataContextItemWithObjectType;

            if (objectTypeEnumeration == null)
            {
                throw new ScriptException("Mass data does not have distinct type.");
            }

            if (!_definitionRepository.ObjectTypes.TryGetObjectTypeDefinition(objectTypeEnumeration.ObjectType, out IObjectTypeDefinition objectTypeDefinition))
            {
                throw new ScriptException($"Object type definition for {objectTypeEnumeration.ObjectType} not found.");
            }

            return new ScriptObjectTypeDefinition(objectTypeDefinition);
        }

        /// <summary>
        /// Adapts the core enumerator to the script iteration interface, counting objects read to
        /// enforce the limit and caching the script wrapper for the current object.
        /// </summary>
        private class AsyncCoreDataObjectEnumerator : VelreRa.Collection.IAsyncEnumerator
        {
            private readonly IScriptPermissionOwnerFactory _scriptPermissionOwnerFactory;
            private readonly IScriptExecutionOptionsProvider _scriptExecutionOptionsProvider;
            private readonly ICoreDataObjectEnumerator _enumerator;
            private readonly int? _enumerationLimit;
            /// <summary>
            /// Number of objects read so far; it is not incremented when the inner MoveNextAsync
            /// returns false.
            /// </summary>
            private int _enumerationCount;
            private ICoreDataObject _currentDataObject;
            private ScriptCoreDataObject _currentScriptCoreDataObject;

            public object Current => GetCurrentScriptDataObject();

            public AsyncCoreDataObjectEnumerator(IScriptPermissionOwnerFactory scriptPermissionOwnerFactory, IScriptExecutionOptionsProvider scriptExecutionOptionsProvider, ICoreDataObjectEnumerator enumerator, int? enumerationLimit)
            {
                _scriptPermissionOwnerFactory = scriptPermissionOwnerFactory;
                _scriptExecutionOptionsProvider = scriptExecutionOptionsProvider;
                _enumerator = enumerator;
                _enumerationLimit = enumerationLimit;
            }

            public async Task<bool> MoveNextAsync()
            {
                bool result = false;

                // Reading is allowed while the count is at most the limit. With a limit of 100,
                // exactly 100 objects end normally: the 101st call finds no more data and returns
                // false. If a 101st object exists, the count reaches 101 and the check below
                // throws.
                if (_enumerationLimit == null || _enumerationCount <= _enumerationLimit.Value)
                {
                    result = await _enumerator.MoveNextAsync();

                    if (result)
                    {
                        _enumerationCount++;
                    }
                }

                // Once the count is past the limit, every later call also throws, because the
                // first check then skips reading.
                if (_enumerationLimit != null && _enumerationCount > _enumerationLimit.Value)
                {
                    throw new ScriptException("Mass data enumeration limit reached.");
                }

                return result;
            }

            private ScriptCoreDataObject GetCurrentScriptDataObject()
            {
                // Returns null when the underlying enumerator has no current object.
                if (_enumerator.Current == null)
                {
                    return null;
                }

                // Reference comparison, so repeated reads of Current for the same object return
                // one wrapper instead of building a new one each time.
                if (_enumerator.Current == _currentDataObject)
                {
                    return _currentScriptCoreDataObject;
                }

                _currentDataObject = _enumerator.Current;
                _currentScriptCoreDataObject = new ScriptCoreDataObject(_scriptPermissionOwnerFactory, _scriptExecutionOptionsProvider, _currentDataObject);
                return _currentScriptCoreDataObject;
            }
        }
    }
}
