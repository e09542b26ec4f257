/*
 * Keeps time records consistent while they are edited in the Open backend by returning eight rules
 * for the ConsistencyRuleListener base to apply. Start and end are passed through Round with a
 * 15-minute span and kept in order. The recorded time is derived from the start–end frame, and the
 * end is in turn derived from the recorded time. Most of these rules stand down when the
 * DurationOnly flag is set, so the dates and the recorded time then stop being derived from one
 * another. The user name is resolved to a user GUID through the permission owner repository.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency
{
    //rule handling for the parameter TIME
    [CoreDataObjectListener("ITDTIME", Backend = XrmBackend.Open, EditingOnly = true)]
    public class TimeRecordingConsistencyRuleListenerOpen : ConsistencyRuleListener
    {
        /// <summary>
        /// This single 15-minute step serves three uses: the rounding grid, the gap forced between
        /// start and end when they cross, and the recorded time set when it is nearly zero.
        /// </summary>
        private static readonly TimeSpan RealTimeGranularitySpan = TimeSpan.FromMinutes(15);

        private readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;

        public TimeRecordingConsistencyRuleListenerOpen(ICorePermissionOwnerRepository corePermissionOwnerRepository)
        {
            _corePermissionOwnerRepository = corePermissionOwnerRepository;
        }

        protected override IEnumerable<IConsistencyRule> CreateRules(IObjectTypeDefinition objectTypeDefinition)
        {
            // Each date field is its own source and target, so editing start or end re-derives
            // only that field.
            yield return new GranularityConsistencyRule(FieldNames.TimeRecord.Start);
            yield return new GranularityConsistencyRule(FieldNames.TimeRecord.End);
            yield return new TimeRecordingDateNotEmptyConsistencyRule(FieldNames.TimeRecord.Start);
            yield return new TimeRecordingDateNotEmptyConsistencyRule(FieldNames.TimeRecord.End);
            yield return new EndDateStartDateConsistencyRule();
            yield return new RecordedTimeFromTimeFrameConsistencyRule();
            yield return new EndDateFromRecordedTimeConsistencyRule();
            yield return new UserGuidFromUserNameConsistencyRule(_corePermissionOwnerRepository);
        }

        /// <summary>
        /// Rewrites a date field with its own value passed through Round at the 15-minute span; an
        /// empty field stays empty.
        /// </summary>
        private class GranularityConsistencyRule : DerivedValueConsistencyRule<DateTime?>
        {
            public GranularityConsistencyRule(FieldName fieldName)
            {
                TargetFieldName = fieldName;

                SourceFieldNames = new[] { fieldName };
            }

            protected override FieldName TargetFieldName { get; }

            protected override IEnumerable<FieldName> SourceFieldNames { get; }

            protected override DateTime? DeriveValue(IValueDerivationContext context)
            {
                var propertyValue = context.GetValue<DateTime?>(TargetFieldName);

                if (!propertyValue.HasValue)
                {
                    return null;
                }

                return propertyValue.Value.Round(RealTimeGranularitySpan);
            }
        }

        /// <summary>
        /// Adds one condition in front of the base rule, so the base only gets to decide while
        /// DurationOnly is false; a missing flag counts as false.
        /// </summary>
        private class TimeRecordingDateNotEmptyConsistencyRule : DateNotEmptyConsistencyRule
        {
            public TimeRecordingDateNotEmptyConsistencyRule(FieldName fieldName)
                : base(fieldName)
            {
            }

            protected override bool ShallSetValue(IValueDerivationContext context)
            {
                return !context.GetValue<bool?>(FieldNames.TimeRecord.DurationOnly).GetValueOrDefault() && base.ShallSetValue(context);
            }
        }

        /// <summary>
        /// Keeps start before end: when one of them is edited, the other is moved if the two would
        /// otherwise be equal or reversed.
        /// </summary>
        private class EndDateStartDateConsistencyRule : MultiDerivedValueConsistencyRule
        {
            protected override IEnumerable<FieldName> TargetFieldNames { get; } = new[]
            {
                FieldNames.TimeRecord.Start,
                FieldNames.TimeRecord.End
            };

            protected override IEnumerable<FieldName> SourceFieldNames { get; } = new[]
            {
                FieldNames.TimeRecord.Start,
                FieldNames.TimeRecord.End
            };

            protected override bool ShallSetValue(FieldName targetFieldName, IValueDerivationContext context)
            {
                // The field the user just changed is never overwritten, so an edit of start only
                // ever changes end, and an edit of end only ever changes start.
                if (targetFieldName == context.SourceFieldName)
                {
                    return false;
                }

                return !context.GetValue<bool?>(FieldNames.TimeRecord.DurationOnly).GetValueOrDefault();
            }

            protected override object DeriveValue(FieldName targetFieldName, IValueDerivationContext context)
            {
                var startTime = context.GetValue<DateTime?>(FieldNames.TimeRecord.Start);
                var endTime = context.GetValue<DateTime?>(FieldNames.TimeRecord.End);

                if (!startTime.HasValue || !endTime.HasValue)
                {
                    return null;
                }

                // For example, if start is edited to 10:00 while end is 09:30, end becomes 10:15;
                // if end is 11:00, end keeps its value.
                if (context.SourceFieldName == FieldNames.TimeRecord.Start)
                {
                    if (startTime < endTime)
                    {
                        return endTime;
                    }
                    return startTime + RealTimeGranularitySpan;
                }
                if (context.SourceFieldName == FieldNames.TimeRecord.End)
                {
                    // For example, if end is edited to 09:00 while start is 10:00, start becomes
                    // 08:45; an end after start leaves start unchanged.
                    return endTime > startTime ? startTime : endTime - RealTimeGranularitySpan;
                }

                // Any source other than start or end yields null.
                return null;
            }
        }

        /// <summary>
        /// Sets the recorded time, in days, to the length of the start–end frame; DurationOnly is
        /// listed as a source as well as the two dates.
        /// </summary>
        private class RecordedTimeFromTimeFrameConsistencyRule : DerivedValueConsistencyRule<double?>
        {
            protected override FieldName TargetFieldName { get; } = FieldNames.TimeRecord.RecordedTime;

            protected override IEnumerable<FieldName> SourceFieldNames { get; } = new[]
            {
                FieldNames.TimeRecord.Start,
                FieldNames.TimeRecord.End,
                FieldNames.TimeRecord.DurationOnly
            };

            protected override bool ShallSetValue(IValueDerivationContext context)
            {
                return !context.GetValue<bool?>(FieldNames.TimeRecord.DurationOnly).GetValueOrDefault() && base.ShallSetValue(context);
            }

            protected override double? DeriveValue(IValueDerivationContext context)
            {
                var startTime = context.GetValue<DateTime?>(FieldNames.TimeRecord.Start);
                var endTime = context.GetValue<DateTime?>(FieldNames.TimeRecord.End);

                if (!startTime.HasValue || !endTime.HasValue)
                {
                    // If either date is empty, the recorded time becomes 0 rather than null.
                    return 0;
                }

                // For example, 09:00 to 10:30 gives 0.0625 days. A reversed frame would give a
                // negative value.
                return (endTime - startTime)?.TotalDays;
            }
        }

        /// <summary>
        /// Moves the end to start plus the recorded time when the recorded time or the flag
        /// changes, as long as DurationOnly is false.
        /// </summary>
        private class EndDateFromRecordedTimeConsistencyRule : DerivedValueConsistencyRule<DateTime?>
        {
            protected override FieldName TargetFieldName { get; } = FieldNames.TimeRecord.End;

            protected override IEnumerable<FieldName> SourceFieldNames { get; } = new[]
            {
                FieldNames.TimeRecord.RecordedTime,
                FieldNames.TimeRecord.DurationOnly
            };

            protected override bool ShallSetValue(IValueDerivationContext context)
            {
                return !context.GetValue<bool?>(FieldNames.TimeRecord.DurationOnly).GetValueOrDefault() && base.ShallSetValue(context);
            }

            protected override DateTime? DeriveValue(IValueDerivationContext context)
            {
                var startTime = context.GetValue<DateTime?>(FieldNames.TimeRecord.Start);

                // An empty recorded time is treated as 0 and so falls into the minimum case below.
                var recordedTime = context.GetValue<double?>(FieldNames.TimeRecord.RecordedTime) ?? 0;

                // A recorded time of 0 will be changed to 15 minutes.
                // A recorded time between 0 and 0.5 seconds will be changed to 15 minutes.
                // Any recorded time equal or above 0.5 seconds will be changed to the timespan of the recorded time.

                // Update recorded time to reflect minimum necessary value.
                if (recordedTime < TimeSpan.FromSeconds(0.5).TotalDays)
                {
                    // Writes the 15-minute minimum, about 0.0104 days, straight back into the
                    // recorded time field, besides returning the new end.
                    context.CoreDataObject[FieldNames.TimeRecord.RecordedTime].SetValue(RealTimeGranularitySpan.TotalDays);
                    return startTime + RealTimeGranularitySpan;
                }

                // For example, a recorded time of 0.25 days with start at 08:00 gives an end of
                // 14:00. If start is empty, the sum, and so the end, is null.
                return startTime + TimeSpan.FromDays(recordedTime);
            }
        }

        /// <summary>
        /// Resolves the typed user name to the Gguid of the user-type permission owner with that
        /// display name.
        /// </summary>
        private class UserGuidFromUserNameConsistencyRule : DerivedValueConsistencyRule<GUID>
        {
            private readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;

            public UserGuidFromUserNameConsistencyRule(ICorePermissionOwnerRepository corePermissionOwnerRepository)
            {
                _corePermissionOwnerRepository = corePermissionOwnerRepository;
            }

            protected override FieldName TargetFieldName { get; } = FieldNames.TimeRecord.UserGuid;

            protected override IEnumerable<FieldName> SourceFieldNames { get; } = new[]
            {
                FieldNames.TimeRecord.UserName
            };

            protected override GUID DeriveValue(IValueDerivationContext context)
            {
                var userName = context.GetValue<string>(FieldNames.TimeRecord.UserName);

                // An empty name, or a name with no matching owner, yields null rather than an
                // error.
                if (string.IsNullOrEmpty(userName))
                {
                    return null;
                }

                var ownerRepository = _corePermissionOwnerRepository.GetAll(CorePermissionOwnerType.User);

                if (!ownerRepository.TryGetByDisplayName(userName, out var owner))
                {
                    return null;
                }
                return owner.Gguid;
            }
        }
    }
}
