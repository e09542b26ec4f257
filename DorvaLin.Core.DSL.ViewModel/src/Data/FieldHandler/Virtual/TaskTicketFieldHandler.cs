/*
 * Computes whether a task on the Gw backend is a ticket by checking its GwsType value against the
 * suggested types named in the session's ticket settings. That list of types is built once from
 * the GwsType field definition and stored in a session-aware cache, so later calls only compare
 * values. When the ticket feature is off, or the field has no suggested types, the list is empty
 * and every task reads as not a ticket.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Gw)]
    public sealed class TaskTicketFieldHandler : ComputedFieldHandler<bool>
    {
        private readonly ISession _session;
        private readonly IFeatureSet _featureSet;
        private readonly SessionAwareSingleValueCache<SuggestedType[]> _ticketSuggestedTypesCache;

        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Task;
        public override FieldName FieldName => FieldNames.Task.Ticket;
        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(FieldNames.GwsType);

        public TaskTicketFieldHandler(ISession session, IFeatureSet featureSet, SessionAwareSingleValueCache<SuggestedType[]> ticketSuggestedTypesCache)
        {
            _session = session;
            _featureSet = featureSet;
            _ticketSuggestedTypesCache = ticketSuggestedTypesCache;
        }

        protected override bool GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // The list is filled on the first call that finds the cache unset, using that call's
            // dependentFields to reach the GwsType definition.
            if (!_ticketSuggestedTypesCache.IsSet)
            {
                _ticketSuggestedTypesCache.Value = GetTicketSuggestedTypes(dependentFields).ToArray();
            }

            var dataObjectType = dependentFields.GetValue<string>(FieldNames.GwsType);
            // Matching goes through DatabaseValueEquals against each cached type.
            return _ticketSuggestedTypesCache.Value.Any(ticketSuggestedType => ticketSuggestedType.DatabaseValueEquals(dataObjectType));
        }

        private IEnumerable<SuggestedType> GetTicketSuggestedTypes(IDependentFields dependentFields)
        {
            var fieldDefinition = dependentFields.GetDefinition(FieldNames.GwsType);

            return !_featureSet.Ticket.IsAvailable || fieldDefinition?.SuggestedTypes == null
                ? Enumerable.Empty<SuggestedType>()
                : fieldDefinition.SuggestedTypes.FindByDatabaseLanguageTypeValues(_session.Settings.Ticket?.TicketTypes);
        }
    }
}
