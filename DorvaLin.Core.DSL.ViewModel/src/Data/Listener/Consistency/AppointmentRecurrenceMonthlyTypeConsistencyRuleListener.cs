/*
 * Keeps an appointment's monthly recurrence fields consistent while it is edited, reacting to the
 * monthly type field. For each created data object the base listener calls CreateRules and
 * registers the single rule yielded here, which carries the recurrence handler and the date
 * provider. When the rule's OnChanged runs, type 0 clears the week-of-month and weekday flags and
 * fills an uninitialized day of month. Type 1 resets the monthly fields and derives one
 * week-of-month flag and one weekday flag from the period start date or, without one, from today.
 * Other values, null included, change nothing.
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
    public class AppointmentRecurrenceMonthlyTypeConsistencyRuleListener : ConsistencyRuleListener
    {
        /// <summary>
        /// Target field name: <c>Appointment.RECURRENCEMONTHLYTYPE</c>.
        /// </summary>
        private static readonly FieldName FieldNameRecurrenceMonthlyType = "RECURRENCEMONTHLYTYPE";

        /// <summary>
        /// Both dependencies are only handed on to each rule this listener creates.
        /// </summary>
        private readonly IBackendRecurrenceHandler _backendRecurrenceHandler;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        /// <summary>
        /// Initializes a new instance of this listener type.
        /// </summary>
        /// <param name="backendRecurrenceHandler">Instance of <see cref="IBackendRecurrenceHandler"/></param>
        /// <param name="dateTimeInfoProvider">Instance of <see cref="IDateTimeInfoProvider"/></param>
        public AppointmentRecurrenceMonthlyTypeConsistencyRuleListener(IBackendRecurrenceHandler backendRecurrenceHandler, IDateTimeInfoProvider dateTimeInfoProvider)
        {
            _backendRecurrenceHandler = backendRecurrenceHandler;
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }

        /// <summary>
        /// Called by the base OnCreate for every data object created; yielding a new rule each time
        /// gives every object its own rule instance.
        /// </summary>
        protected override IEnumerable<IConsistencyRule> CreateRules(IObjectTypeDefinition objectTypeDefinition)
        {
            yield return new AppointmentRecurrenceMonthlyTypeConsistencyRule(_backendRecurrenceHandler, _dateTimeInfoProvider);
        }

        /// <summary>
        /// Defines a rule instance that is responsible for checking the recurrence type setting
        /// and adapt the recurrence parameters to ensure least data consistency.
        /// </summary>
        public class AppointmentRecurrenceMonthlyTypeConsistencyRule : AbstractDataObjectConsistencyRule
        {
            /// <summary>
            /// Position in this list is the week-of-month index that GetWeekOfMonth returns, so
            /// index 4 is the last week.
            /// </summary>
            private static readonly IReadOnlyList<FieldName> WeekIndexFieldNames = new List<FieldName>
            {
                FieldNames.Recurrence.PerMonthFirst,
                FieldNames.Recurrence.PerMonthSecond,
                FieldNames.Recurrence.PerMonthThird,
                FieldNames.Recurrence.PerMonthFourth,
                FieldNames.Recurrence.PerMonthLast,
            };

            /// <summary>
            /// Ordered Sunday first so the position matches the numeric value of DayOfWeek (Sunday
            /// 0 through Saturday 6), which GetDayOfWeek returns.
            /// </summary>
            private static readonly IReadOnlyList<FieldName> WeekDayFieldNames = new List<FieldName>
            {
                FieldNames.Recurrence.PerWeekSunday,
                FieldNames.Recurrence.PerWeekMonday,
                FieldNames.Recurrence.PerWeekTuesday,
                FieldNames.Recurrence.PerWeekWednesday,
                FieldNames.Recurrence.PerWeekThursday,
                FieldNames.Recurrence.PerWeekFriday,
                FieldNames.Recurrence.PerWeekSaturday
            };
            
            private readonly IBackendRecurrenceHandler _backendRecurrenceHandler;
            private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

            /// <summary>
            /// The base rule is bound to the monthly type field name.
            /// </summary>
            public AppointmentRecurrenceMonthlyTypeConsistencyRule(IBackendRecurrenceHandler backendRecurrenceHandler, IDateTimeInfoProvider dateTimeInfoProvider)
                : base(FieldNameRecurrenceMonthlyType)
            {
                _backendRecurrenceHandler = backendRecurrenceHandler;
                _dateTimeInfoProvider = dateTimeInfoProvider;
            }

            protected override void OnChanged(CoreDataObjectFieldValuesChangedEventArgs eventArgs)
            {
                base.OnChanged(eventArgs);

                var monthlyType = CoreDataObject[FieldNameRecurrenceMonthlyType].GetValue<int?>();

                // Start date and today are read once, before the batch, and captured by the
                // lambdas below.
                var startDate = CoreDataObject[FieldNames.Recurrence.PeriodStart].GetValue<DateTime?>();
                var today = _dateTimeInfoProvider.Today;

                switch (monthlyType)
                {
                    // Type 0 addresses the month by day number, so the week-of-month and weekday
                    // selections are cleared.
                    case (0):
                        {
                            CoreDataObject.BatchChange(() =>
                            {
                                // Index -1 matches no list position, so every flag is set to false
                                // rather than left null.
                                SetWeekIndex(CoreDataObject, -1);
                                SetWeekDay(CoreDataObject, -1);

                                // An existing day of month is kept; only when RecurrenceUtils
                                // reports it uninitialized is it taken from the start date, e.g. a
                                // start on the 17th gives 17.
                                if (!RecurrenceUtils.IsDayOfMonthInitialized(CoreDataObject))
                                {
                                    if (startDate.HasValue)
                                        CoreDataObject[FieldNames.Recurrence.DayOfMonth].SetValue((int?) startDate.Value.Day);
                                    else
                                        CoreDataObject[FieldNames.Recurrence.DayOfMonth].SetValue((int?) today.Day);
                                }

                            });
                            break;
                        }

                    // Type 1 addresses the month by a weekday within a week of the month.
                    case (1):
                        {
                            CoreDataObject.BatchChange(() =>
                            {
                                // The reset runs first, so the flags written below are the last
                                // values set in this batch.
                                RecurrenceUtils.ResetMonthlyFields(_backendRecurrenceHandler, CoreDataObject);

                                if (startDate.HasValue)
                                {
                                    SetWeekIndex(CoreDataObject, GetWeekOfMonth(startDate.Value));
                                    SetWeekDay(CoreDataObject, GetDayOfWeek(startDate.Value));
                                }
                                else
                                {
                                    SetWeekIndex(CoreDataObject, GetWeekOfMonth(today));
                                    SetWeekDay(CoreDataObject, GetDayOfWeek(today));
                                }
                            });
                            break;
                        }
                }
            }

            /// <summary>
            /// Sets exactly one flag to true when index is 0 to 4; any other index leaves all five
            /// false.
            /// </summary>
            private void SetWeekIndex(ICoreDataObject coreDataObject, int index)
            {
                for (var i = 0; i < WeekIndexFieldNames.Count; i++)
                {
                    var fieldName = WeekIndexFieldNames[i];
                    coreDataObject[fieldName].SetValue<bool?>(i == index);
                }
            }

            /// <summary>
            /// Same one-hot rule as SetWeekIndex over the seven weekday flags; -1 clears them all.
            /// </summary>
            private void SetWeekDay(ICoreDataObject coreDataObject, int index)
            {
                for (var i = 0; i < WeekDayFieldNames.Count; i++)
                {
                    var fieldName = WeekDayFieldNames[i];
                    coreDataObject[fieldName].SetValue<bool?>(i == index);
                }
            }

            /// <summary>
            /// Days 1-7 give 0, 8-14 give 1, 15-21 give 2, 22-28 give 3 and 29-31 give 4, so the
            /// 30th maps to the PerMonthLast flag while the 28th maps to the fourth week.
            /// </summary>
            private int GetWeekOfMonth(DateTime dateTime)
            {
                return (dateTime.Day - 1) / 7;
            }

            /// <summary>
            /// Relies on DayOfWeek being 0 for Sunday up to 6 for Saturday, matching
            /// WeekDayFieldNames; e.g. a Thursday yields 4.
            /// </summary>
            private int GetDayOfWeek(DateTime dateTime)
            {
                return (int) dateTime.DayOfWeek;
            }
        }
    }
}
