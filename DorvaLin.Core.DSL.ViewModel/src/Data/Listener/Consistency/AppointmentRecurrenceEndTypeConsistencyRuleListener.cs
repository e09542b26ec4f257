using System;
using System.Collections.Generic;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency
{
    /// <summary>
    /// Defines a data object listener that handles all <c>Appointment</c>
    /// recurrence rule in-editing consistency checks.
    /// </summary>
    [CoreDataObjectListener("APPOINTMENT", EditingOnly = true)]
    public class AppointmentRecurrenceEndTypeConsistencyRuleListener : ConsistencyRuleListener
    {
        /// <summary>
        /// Target field name: <c>Appointment.RECURRENCEENDTYPE</c>.
        /// </summary>
        private static readonly FieldName FieldNameRecurrenceEndType = "RECURRENCEENDTYPE";

        /// <summary>
        /// Defines the default value of <c>Appointment.RECURRENCEPERIODN</c>.
        /// </summary>
        private const int DEFAULT_VALUE_NUMBER_OF_APPOINTMENTS = 10;

        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        
        /// <summary>
        /// Initializes a new instance of this listener type.
        /// </summary>
        /// <param name="dateTimeInfoProvider">Instance of <see cref="IDateTimeInfoProvider"/></param>
        public AppointmentRecurrenceEndTypeConsistencyRuleListener(IDateTimeInfoProvider dateTimeInfoProvider)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }

        /// <summary>
        /// One rule instance, bound to the end-type field, is produced each time a data object is
        /// created.
        /// </summary>
        protected override IEnumerable<IConsistencyRule> CreateRules(IObjectTypeDefinition objectTypeDefinition)
        {
            // A new rule is created for each data object, so every rule holds its own registration
            // and shares only the date provider.
            yield return new AppointmentRecurrenceEndTypeConsistencyRule(_dateTimeInfoProvider);
        }

        /// <summary>
        /// Defines a rule instance that is responsible for checking the recurrence type setting
        /// and adapt the recurrence parameters to ensure least data consistency.
        /// </summary>
        private class AppointmentRecurrenceEndTypeConsistencyRule : AbstractDataObjectConsistencyRule
        {
            private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

            public AppointmentRecurrenceEndTypeConsistencyRule(IDateTimeInfoProvider dateTimeInfoProvider) 
                : base(FieldNameRecurrenceEndType)
            {
                _dateTimeInfoProvider = dateTimeInfoProvider;
            }

            protected override void OnChanged(CoreDataObjectFieldValuesChangedEventArgs eventArgs)
            {
                base.OnChanged(eventArgs);
                // Only end types 0 and 1 are handled; a null or any other value leaves both
                // PeriodN and PeriodEnd as they are.
                switch (CoreDataObject[FieldNameRecurrenceEndType].GetValue<int?>())
                {
                    // recurrence end type is "after n appointments"
                    case (0):
                        {
                            // The clear and the default run in one batch so that the end date and
                            // the count are never both set between the two steps.
                            CoreDataObject.BatchChange(() =>
                            {
                                // A count-based series must not also carry an end date, so the end
                                // date is cleared before the count is checked.
                                CoreDataObject[FieldNames.Recurrence.PeriodEnd].SetValue<DateTime?>(null);

                                /* 'RecurrencePeriodN' may be empty, in that case assign a default value
                                    * if not yet assigned. */
                                if (CoreDataObject[FieldNames.Recurrence.PeriodN].GetValue<int?>() == null)
                                    CoreDataObject[FieldNames.Recurrence.PeriodN].SetValue<int?>(DEFAULT_VALUE_NUMBER_OF_APPOINTMENTS);

                            });
                            break;
                        }

                    // recurrence end type is "until a specific day"
                    case (1):
                        {
                            CoreDataObject.BatchChange(() =>
                            {
                                // An end-date series must not also carry a count; an existing end
                                // date is kept and only a missing one gets today.
                                CoreDataObject[FieldNames.Recurrence.PeriodN].SetValue<int?>(null);

                                /* 'RecurrencePeriodEnd' may be empty, in that case assign today if the
                                * value is not yet assigned. */
                                if (CoreDataObject[FieldNames.Recurrence.PeriodEnd].GetValue<DateTime?>() == null)
                                    CoreDataObject[FieldNames.Recurrence.PeriodEnd].SetValue<DateTime?>(_dateTimeInfoProvider.Today);
                            });
                            break;
                        }
                }
            }
        }
    }
}
