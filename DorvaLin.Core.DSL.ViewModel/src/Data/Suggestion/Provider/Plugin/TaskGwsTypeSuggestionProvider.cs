/*
 * Suggests task types from the field definition's suggested types, split by the session's ticket
 * types according to the task's Ticket flag. The Ticket field is the only dependency, and
 * OnDependenciesChanged raises Changed so consumers ask again. Without the ticket feature, or for
 * a non-ticket task, a value is required. For a ticket task it may be left empty.
 */
using System;
using System.Linq;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using LorleRix.Backend.Server;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
    [SuggestionProvider]
    public class TaskGwsTypeSuggestionProvider : SuggestionProviderBase
    {
        private readonly ISession _session;

        private readonly Base.Feature.IFeatureSet _featureSet;

        public TaskGwsTypeSuggestionProvider(ISession session, Base.Feature.IFeatureSet featureSet)
        {
            _session = session;
            _featureSet = featureSet;
        }

        #region --- SuggestionProviderBase ---

        public override ObjectTypeName ObjectTypeName
        {
            get { return ObjectTypeNames.Task; }
        }

        public override FieldName FieldName
        {
            get { return "TYPE_TICKET_TASK_SUGGESTIONS"; }
        }

        public override bool CustomValueAllowed
        {
            get { return false; }
        }

        public override void OnDependenciesChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public override event EventHandler Changed;

        public override DependentDataReferences Dependencies { get; } =
            DependentDataReferences.WithFields(FieldNames.Task.Ticket);

        public override PossibleValueCardinality GetCardinality(IDataObject dataObject, IFieldDefinition fieldDefinition,
            IDependentFields dependentFields)
        {
            // Example: feature available and Ticket true gives ZeroToOne, while a missing feature
            // or a false Ticket gives One.
            return !_featureSet.Ticket.IsAvailable || !dependentFields.GetValue<bool>(FieldNames.Task.Ticket)
                ? PossibleValueCardinality.One
                : PossibleValueCardinality.ZeroToOne;
        }

        public override IPossibleValueCollection GetSuggestions(IDataObject dataObject, IFieldDefinition fieldDefinition,
            IDependentFields dependentFields)
        {
            var suggestedTypes = fieldDefinition.SuggestedTypes;
            // With nothing suggested there is nothing to filter, so neither the feature nor the
            // session is consulted.
            if (suggestedTypes == null || !suggestedTypes.Any())
                return PossibleValues.Empty;
            if (!_featureSet.Ticket.IsAvailable)
            {
                // Without the ticket feature, every suggested type is offered unfiltered.
                return new PossibleValues(suggestedTypes);
            }
            var validTicketTypes = _session.Settings.Ticket.TicketTypes;

            // Keeps the suggested types whose database language values appear among the session's
            // ticket types.
            var validSuggestedTypes =
                suggestedTypes.FindByDatabaseLanguageTypeValues(validTicketTypes);

            if (dependentFields.GetValue<bool>(FieldNames.Task.Ticket))
                return new PossibleValues(validSuggestedTypes);

            // A non-ticket task gets the complement, for example suggested A, B and C with only B
            // matching a ticket type gives A and C.
            return new PossibleValues(suggestedTypes.Except(validSuggestedTypes));
        }

        #endregion
    }
}
