/*
 * Clears a ticket's error cause when its ticket type changes to one that does not allow an error
 * cause. It also clears the cause when the current cause is no longer among the cause field's
 * suggestions. The check runs in a ValueChanged handler attached in OnDataObjectSet, and only for
 * tasks whose Ticket flag is set.
 */
using System.Linq;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("TASK", Backend = (LorleRix.Backend.Server.XrmBackend)0, EditingOnly = true)]
    public class TaskTicketErrorCauseListener : CoreDataObjectListenerBase
    {
        private readonly ISession _session;

        public TaskTicketErrorCauseListener(ISession session)
        {
            _session = session;
        }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            if (!coreDataObject[FieldNames.Task.Ticket].GetValue<bool?>().GetValueOrDefault())
            {
                return;
            }

            var ticketTypeField = coreDataObject[FieldNames.Task.TicketType];
            var errorCauseField = coreDataObject[FieldNames.Task.ErrorCause];

            ticketTypeField.ValueChanged += new ValueChangedEventHandler((object sender, ValueChangedEventArgs args) =>
            {
                // Only the first value of the type's suggested value is checked. A null suggestion
                // or an empty list gives null, which TicketTypeCanHaveErrorCause rejects.
                IPossibleValue ticketTypePossibleValue = ticketTypeField.GetValue<ISuggestedValue>()?.Values?.FirstOrDefault();

                if (!TicketTypeCanHaveErrorCause(ticketTypePossibleValue))
                {
                    // For a type without error cause, or with no type, the cause is cleared.
                    errorCauseField.SetValue((string)null);
                    return;
                }

                // An allowed type keeps its cause only if that cause is non-empty and still
                // matches one of the suggestions by display value.
                if (!HasValidSuggestionValue(errorCauseField))
                {
                    errorCauseField.SetValue((string)null);
                }
            });
        }

        private bool TicketTypeCanHaveErrorCause(IPossibleValue ticketType)
        {
            if (ticketType == null)
            {
                return false;
            }
            // The type's database-language value is looked up among the values of the
            // TicketTypesWithErrorCause setting, and a missing setting or list yields false.
            return this._session.Settings.Ticket?.TicketTypesWithErrorCause?.ContainsValue(ticketType.GetDatabaseLanguageValue<string>()) ?? false;
        }

        private bool HasValidSuggestionValue(ICoreField field)
        {
            string value = field.GetValue<string>();
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            return field.GetValue<ISuggestedValue>()?.PossibleValues?.FindByDisplayValue(value) != null;
        }
    }
}
