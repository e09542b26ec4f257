/*
 * Restricts the task mass-data context items of forms in the smartdesign.ticket app to the
 * configured ticket types. GetTicketTypes reads the task object type's GwsType field and looks up
 * its suggested types for the session's configured ticket types. It returns their type values.
 * SetContextItemsQuery turns those values into an OR filter of equality comparisons on GwsType and
 * assigns it to every task context item that carries a query. When no types resolve, existing
 * queries stay as they were.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
    /// <summary>
    /// It narrows task lists in the ticket app to the
    /// configured ticket types.
    /// </summary>
    [FormModifier]
    public sealed class TicketContextItemQueryChangingFormModifier : FormModifier
    {
        /// <summary>
        /// Supplies the configured ticket types through its settings.
        /// </summary>
        private readonly ISession _session;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        
        public TicketContextItemQueryChangingFormModifier(ISession session, IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _session = session;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        public override void OnAfterFormCreated(IFormViewModel formViewModel)
        {
            // Equals is called on the literal, so a null InAppId yields false instead of throwing.
            if (!"smartdesign.ticket".Equals(formViewModel.InAppId))
            {
                return;
            }

            SetContextItemsQuery(formViewModel);
        }

        private void SetContextItemsQuery(IFormViewModel formViewModel)
        {
            // ToArray runs the lazy lookup once; the same array then feeds the query for every
            // context item.
            var ticketTypes = GetTicketTypes().ToArray();
            // Returning here means an OR filter with no operands is never built.
            if (!ticketTypes.Any())
            {
                return;
            }

            // Only items with an ObjectType named Task are changed; items of other types keep
            // their queries.
            formViewModel.Context.GetContextItemsOfType<IMassDataContextItemWithQuery>()
                .Where(
                    contextItem => contextItem.ObjectType != null &&
                                   contextItem.ObjectType.Name.Equals(ObjectTypeNames.Task))
                .ForEach(contextItem => contextItem.Query = CreateTicketQuery(ticketTypes));
        }

        private Query CreateTicketQuery(string[] ticketTypes)
        {
            // Each call creates a fresh Query that replaces the item's previous one. For example,
            // types ["A", "B"] give the filter GwsType = "A" OR GwsType = "B".
            return new Query
            {
                Filter = new LogicFilter(
                    LogicFilterType.Or,
                    ticketTypes.Select(
                        ticketType => new LorleRix.DomainEntity.Query.ComparisonFilter.StringComparisonFilter(
                            FieldNames.GwsType,
                            ComparisonOperator.Equal,
                            ticketType)))
            };
        }

        private IEnumerable<string> GetTicketTypes()
        {
            // Without a task object definition there are no types, so queries remain unchanged.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Task, out var taskObject))
            {
                return Enumerable.Empty<string>();
            }

            // A missing GwsType field, or one without suggested types, also yields no types.
            if (!taskObject.Fields.TryGetValue(FieldNames.GwsType, out var ticketType) || ticketType.SuggestedTypes == null)
            {
                return Enumerable.Empty<string>();
            }

            // Select is lazy and only runs when the caller calls ToArray; each found suggested
            // type contributes its TypeValue.
            return ticketType.SuggestedTypes.FindByDatabaseLanguageTypeValues(_session.Settings.Ticket.TicketTypes)
                .Select(suggestedType => suggestedType.TypeValue);
        }
    }
}
