/*
 * Public recurrence handler contract: availability and editability flags, an editability change
 * event, optional schema changes, and async queries for recurrence state and period GUID.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.Recurrences {
    public interface ICoreRecurrenceHandler : ICoreDataHandler {
        bool Available { get; }
        bool Editable { get; }

        event System.EventHandler EditableChanged;

        RecurrenceSchemaChanges? SchemaChanges { get; }

        Task<bool> IsRecurrentEventAsync();
        Task<bool> IsPersistedRecurrentEventAsync();
        Task<GUID> GetPeriodGuidAsync();
    }
}
