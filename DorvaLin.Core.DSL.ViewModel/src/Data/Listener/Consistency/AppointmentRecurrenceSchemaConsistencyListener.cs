/*
 * Keeps an appointment's recurrence fields consistent while it is edited, reacting to the period
 * schema field through one rule created per data object. Inside a single batch, a non-null schema
 * sets the distinct value to 1 and fills an empty period start and an empty end type. After that,
 * all seven weekday flags are set to false for any schema, null included. Schema 0 (daily) and 1
 * (weekly) clear the monthly, yearly and per-month week fields; weekly also clears the pseudo-day
 * flags and selects the start's weekday. Schema 2 (monthly) selects monthly type 0 with the
 * start's day number, and other values stop after the weekday reset.
 */
using System;
using System.Collections.Generic;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Services.Recurrences;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency
{
    /// <summary>
    /// Defines a listener object that handles all <c>Appointment</c>
    /// recurrence rule in-editing consistency checks.
    /// </summary>
    [CoreDataObjectListener("APPOINTMENT", EditingOnly = true)]
    public class AppointmentRecurrenceSchemaConsistencyListener : ConsistencyRuleListener
    {
        /// <summary>
        /// Dependencies only passed on to the rule created per data object.
        /// </summary>
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IBackendRecurrenceHandler _backendRecurrenceHandler;

        public AppointmentRecurrenceSchemaConsistencyListener(IDateTimeInfoProvider dateTimeInfoProvider, IBackendRecurrenceHandler backendRecurrenceHandler)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _backendRecurrenceHandler = backendRecurrenceHandler;
        }

        /// <summary>
        /// Invoked by the base OnCreate for each created object, yielding one fresh rule per
        /// object.
        /// </summary>
        protected override IEnumerable<IConsistencyRule> CreateRules(IObjectTypeDefinition objectTypeDefinition)
        {
            yield return new RecurrenceSchemaConsistencyRule(_dateTimeInfoProvider, _backendRecurrenceHandler);
        }

        /// <summary>
        /// Defines a rule instance that is responsible for checking the recurrence type setting
        /// and adapt the recurrence parameters to ensure least data consistency.
        /// </summary>
        private class RecurrenceSchemaConsistencyRule : AbstractDataObjectConsistencyRule
        {
            /// <summary>
            /// Target field name: <c>Appointment.RECURRENCEENDTYPE</c>.
            /// </summary>
            private static readonly FieldName FieldNameRecurrenceEndType = "RECURRENCEENDTYPE";

            /// <summary>
            /// Target field name: <c>Appointment.RECURRENCEMONTHLYTYPE</c>.
            /// </summary>
            private static readonly FieldName FieldNameRecurrenceMonthlyType = "RECURRENCEMONTHLYTYPE";

            /// <summary>
            /// Sunday first, so that an index taken from DayOfWeek (0 to 6) selects the matching
            /// flag directly.
            /// </summary>
            private static readonly FieldName[] WeekdayFields =
            {
                FieldNames.Recurrence.PerWeekSunday,
                FieldNames.Recurrence.PerWeekMonday,
                FieldNames.Recurrence.PerWeekTuesday,
                FieldNames.Recurrence.PerWeekWednesday,
                FieldNames.Recurrence.PerWeekThursday,
                FieldNames.Recurrence.PerWeekFriday,
                FieldNames.Recurrence.PerWeekSaturday
            };

            private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
            private readonly IBackendRecurrenceHandler _backendRecurrenceHandler;

            /// <summary>
            /// The base rule is bound to the period schema field.
            /// </summary>
            public RecurrenceSchemaConsistencyRule(IDateTimeInfoProvider dateTimeInfoProvider, IBackendRecurrenceHandler backendRecurrenceHandler)
                : base(FieldNames.Recurrence.PeriodSchema)
            {
                _dateTimeInfoProvider = dateTimeInfoProvider;
                _backendRecurrenceHandler = backendRecurrenceHandler;
            }

            protected override void OnChanged(CoreDataObjectFieldValuesChangedEventArgs eventArgs)
            {
                base.OnChanged(eventArgs);

                // All writes caused by one schema change happen inside a single BatchChange call.
                CoreDataObject.BatchChange(() =>
                {
                    var recurrenceSchema = CoreDataObject[FieldNames.Recurrence.PeriodSchema].GetValue<int?>();

                    /* pre-assign a distinct value if a schema was defined */
                    if (recurrenceSchema != null)
                    {
                        // Any non-null schema forces the distinct value to 1, even if it held
                        // another value.
                        CoreDataObject[FieldNames.Recurrence.PeriodSchemaDistinct].SetValue((int?) 1);

                        // the recurrence start date shall not be empty
                        
                        var currentStartDate = CoreDataObject[FieldNames.Recurrence.PeriodStart].GetValue<DateTime?>();
                        // An existing start date is kept; only an empty one is filled.
                        if (currentStartDate == null)
                        {
                            // Takes the appointment's start with its time dropped, so a start at
                            // 14:30 becomes midnight of that day; without an appointment start,
                            // today is used.
                            var preAssignValue = CoreDataObject[FieldNames.Appointment.Start].GetValue<DateTime?>()?.Date ?? _dateTimeInfoProvider.Today;
                            CoreDataObject[FieldNames.Recurrence.PeriodStart].SetValue<DateTime?>(preAssignValue);
                        }

                        /* If the recurring period 'tail' is empty pre-assign with no (0) */
                        var recurrenceEndType = CoreDataObject[FieldNameRecurrenceEndType].GetValue<int?>();
                        // 0 is the end type the end-type rule treats as after n appointments; a
                        // value already set is kept.
                        if (recurrenceEndType == null)
                            CoreDataObject[FieldNameRecurrenceEndType].SetValue((int?)0);
                    }
                    
                    // reset all recurring days to false
                    foreach (var weekday in WeekdayFields)
                        CoreDataObject[weekday].SetValue<bool?>(false);
                    
                    // pre-select weekday
                    var currentStart = CoreDataObject[FieldNames.Recurrence.PeriodStart].GetValue<DateTime?>();
                    // currentStart is read after the pre-assignment above, so a start filled from
                    // the appointment or today is used here; a null schema matches no case and
                    // only the weekday reset applies.
                    switch (recurrenceSchema)
                    {
                        // daily
                        case (0):
                            // Daily clears the monthly, yearly and per-month offset fields; the
                            // weekday flags are already false.
                            RecurrenceUtils.ResetMonthlyFields(_backendRecurrenceHandler, CoreDataObject);
                            RecurrenceUtils.ResetYearlyFields(_backendRecurrenceHandler, CoreDataObject);
                            ResetOffsetRules();
                            break;

                        // weekly
                        case (1):
                            {
                                // Weekly also clears the workday, any-day and weekend-day flags
                                // before selecting the start date's weekday.
                                ResetPseudoDays();
                                RecurrenceUtils.ResetMonthlyFields(_backendRecurrenceHandler, CoreDataObject);
                                RecurrenceUtils.ResetYearlyFields(_backendRecurrenceHandler, CoreDataObject);
                                ResetOffsetRules();

                                FieldName fieldName;
                                // With no start date no weekday stays selected; e.g. a start on a
                                // Friday sets PerWeekFriday to true.
                                if (TryGetWeekdayFieldName(currentStart, out fieldName))
                                    CoreDataObject[fieldName].SetValue<bool?>(true);
                                break;
                            }

                        // monthly
                        case (2):
                            // Monthly selects monthly type 0, the day-of-month variant, and takes
                            // the day number from the start; with no start the day of month is
                            // left as it was, and monthly and yearly fields are not reset here.
                            CoreDataObject[FieldNameRecurrenceMonthlyType].SetValue((int?) 0);
                            if (currentStart.HasValue)
                                CoreDataObject[FieldNames.Recurrence.DayOfMonth].SetValue((int?) currentStart.Value.Day);
                            break;

                        /* Other schema types are not handled here. */
                    }
                });
            }

            /// <summary>
            /// Returns false only for a null date; DayOfWeek always lies in 0 to 6, so any date
            /// yields a field name.
            /// </summary>
            private bool TryGetWeekdayFieldName(DateTime? dateTime, out FieldName fieldName)
            {
                fieldName = null;
                if (!dateTime.HasValue) return false;

                var dayOfWeek = (int) dateTime.Value.DayOfWeek;

                /* Weekdays begin with sunday (0). */

                if (dayOfWeek >= 0 && dayOfWeek < WeekdayFields.Length)
                    fieldName = WeekdayFields[dayOfWeek];

                return fieldName != (FieldName)null;
            }
            
            /// <summary>
            /// Clears the three pseudo-day flags; only the weekly case calls it.
            /// </summary>
            private void ResetPseudoDays()
            {
                CoreDataObject[FieldNames.Recurrence.PerWeekWorkday].SetValue<bool?>(false);
                CoreDataObject[FieldNames.Recurrence.PerWeekAnyDay].SetValue<bool?>(false);
                CoreDataObject[FieldNames.Recurrence.PerWeekWeekendDay].SetValue<bool?>(false);
            }

            /// <summary>
            /// Sets all five per-month week flags to false, the same effect as the monthly rule's
            /// week index -1.
            /// </summary>
            private void ResetOffsetRules()
            {
                CoreDataObject[FieldNames.Recurrence.PerMonthFirst].SetValue<bool?>(false);
                CoreDataObject[FieldNames.Recurrence.PerMonthSecond].SetValue<bool?>(false);
                CoreDataObject[FieldNames.Recurrence.PerMonthThird].SetValue<bool?>(false);
                CoreDataObject[FieldNames.Recurrence.PerMonthFourth].SetValue<bool?>(false);
                CoreDataObject[FieldNames.Recurrence.PerMonthLast].SetValue<bool?>(false);
            }
        }
    }
}
