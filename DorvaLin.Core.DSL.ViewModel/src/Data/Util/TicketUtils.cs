/*
 * Finds the suggested ticket type by matching the GwsType field's suggested types on the task
 * definition against the ticket types allowed in the session's ticket settings. Null is returned
 * whenever the definition, the field or either list is missing or empty, or when nothing matches.
 */
using System.Linq;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting.Server.Property;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public static class TicketUtils
    {
        public static SuggestedType FindTicketGwsType(ISession session, IObjectTypeDefinition taskObjectTypeDefinition)
        {
            if (taskObjectTypeDefinition == null)
            {
                return null;
            }

            if (!taskObjectTypeDefinition.Fields.TryGetValue(FieldNames.GwsType, out FieldDefinition gwsType))
            {
                return null;
            }

            SuggestedTypes suggestedTypes = gwsType.SuggestedTypes;

            if (suggestedTypes == null || !suggestedTypes.Any())
            {
                return null;
            }

            // A null session or missing ticket settings also yields null here, so the search ends
            // before any matching.
            SettingSeparatedValueSet allowedTicketTypes = session?.Settings.Ticket?.TicketTypes;
            if (allowedTicketTypes == null || !allowedTicketTypes.Any())
            {
                return null;
            }

            // When several types match, the first in the order returned by
            // FindByDatabaseLanguageTypeValues wins; null when none match.
            var suggestedTypesFound = suggestedTypes.FindByDatabaseLanguageTypeValues(allowedTicketTypes);
            return suggestedTypesFound?.FirstOrDefault();

        }
    }
}
