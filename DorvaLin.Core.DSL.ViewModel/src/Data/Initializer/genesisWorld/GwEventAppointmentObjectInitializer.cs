/*
 * Fills a new appointment that belongs to an event: it is flagged as part of the event, its
 * keyword is the event's title, and its start and end are copied from the event's start and end.
 */
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    public sealed class GwEventAppointmentObjectInitializer : ObjectTypeInitializerBase
    {
        protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            CheckRightAndSetValue(coreDataObject, FieldNames.Appointment.IsPartOfEvent, true);
            // parentDataObject is read without a null test, so this initializer expects to be
            // given the parent event.
            CheckRightAndSetValue(coreDataObject, FieldNames.Keyword, parentDataObject[FieldNames.Event.Title].GetValue<string>());
            CheckRightAndSetValue(coreDataObject, FieldNames.Appointment.Start, parentDataObject[FieldNames.Event.Start].GetValue<System.DateTime?>());
            CheckRightAndSetValue(coreDataObject, FieldNames.Appointment.End, parentDataObject[FieldNames.Event.End].GetValue<System.DateTime?>());
        }
    }
}
