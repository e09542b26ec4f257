/*
 * Fills a new event registration. The state and type get the first of their allowed values, and
 * the registration date gets the provider's current time. Only when the parent is an event are the
 * keyword, event number, start, end and the event's Gguid copied from that parent.
 */
using VelreRa.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    public sealed class GwEventRegistrationObjectInitializer :  ObjectTypeInitializerBase
    {
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        public GwEventRegistrationObjectInitializer(
            IDateTimeInfoProvider dateTimeInfoProvider)
            {
                _dateTimeInfoProvider = dateTimeInfoProvider;
            }

        protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            // Index 0 picks the first allowed value; the same rule is used for both state and
            // type.
            CheckRightAndSetSuggestedValue(coreDataObject, FieldNames.EventRegistration.RegistrationState, (possibleValues) => possibleValues.GetByIndexOrDefault(0));
            CheckRightAndSetSuggestedValue(coreDataObject, FieldNames.EventRegistration.RegistrationType, (possibleValues) => possibleValues.GetByIndexOrDefault(0));
            CheckRightAndSetTimeFieldWithFormatOption(coreDataObject, FieldNames.EventRegistration.RegistrationDate, _dateTimeInfoProvider.Now);

            // Without a parent, or with a parent of another type, only the three values above are
            // set, because the event fields below would have nothing valid to read.
            if (parentDataObject == null || parentDataObject.ObjectTypeName != ObjectTypeNames.Event) return;

            //parentDataObject is Event here
            CheckRightAndSetValue(coreDataObject, FieldNames.EventRegistration.RegistrationKeyword, parentDataObject[FieldNames.Event.Title].GetValue<string>());
            CheckRightAndSetValue(coreDataObject, FieldNames.EventRegistration.EventNumber, parentDataObject[FieldNames.Event.EventNumber].GetValue<string>());
            CheckRightAndSetValue(coreDataObject, FieldNames.EventRegistration.Start, parentDataObject[FieldNames.Event.Start].GetValue<System.DateTime?>());
            CheckRightAndSetValue(coreDataObject, FieldNames.EventRegistration.End, parentDataObject[FieldNames.Event.End].GetValue<System.DateTime?>());
            // The registration is tied to its event by copying the event's Gguid into EventGuid.
            CheckRightAndSetValue(coreDataObject, FieldNames.EventRegistration.EventGuid, parentDataObject[FieldNames.Gguid].GetValue<GUID>());
        }
    }
}
