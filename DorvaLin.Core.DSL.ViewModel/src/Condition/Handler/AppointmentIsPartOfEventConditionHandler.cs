/*
 * Reports whether an appointment is part of an event, reading one nullable flag and naming that
 * same field as the one the result depends on.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("de.zaldetor.garritor.app.appointment.gw.conditions.IsPartOfEventCondition")]
    public class AppointmentIsPartOfEventConditionHandler : FieldListeningConditionHandlerBase
    {
        protected override bool CalculateConditionResult(ICoreDataObject coreDataObject, IProgressTracker progressTracker)
        {
            // A missing value maps to false through ?? false, so only an explicit true makes the
            // condition hold.
            return coreDataObject[FieldNames.Appointment.IsPartOfEvent].GetValue<bool?>() ?? false;
        }

        protected override IEnumerable<FieldName> Fields { get; } = new[]
                                                                    {
                                                                        FieldNames.Appointment.IsPartOfEvent
                                                                    };
    }
}
