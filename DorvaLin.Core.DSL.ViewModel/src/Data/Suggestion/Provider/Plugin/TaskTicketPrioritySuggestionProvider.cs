using System;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
    /// <summary>
    /// Offers the priorities of the server's value list for a task's priority, one of them to be chosen; the
    /// ticket initializer presets the standard priority from them and the response time listener sends the
    /// chosen one to the server's hotline time calculation.
    /// </summary>
    [SuggestionProvider(Backend = XrmBackend.Gw)]
    public class TaskTicketPrioritySuggestionProvider : SuggestionProviderBase
    {
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Task;
        public override FieldName FieldName => FieldNames.Task.Priority;
        public override bool CustomValueAllowed => false;
        public override DependentDataReferences Dependencies => DependentDataReferences.Empty;
        public override event EventHandler Changed {add { } remove { }}

        public override PossibleValueCardinality GetCardinality(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
        {
            return PossibleValueCardinality.One;
        }

        public override IPossibleValueCollection GetSuggestions(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
        {
            return fieldDefinition?.PossibleValues ?? PossibleValues.Empty;
        }
    }
}
