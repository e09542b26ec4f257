/*
 * Keeps the start, end and duration fields of phone call objects consistent while they are edited,
 * by giving the ConsistencyRuleListener base a single start/end/duration rule handler.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules;
using DorvaLin.Core.Framework.Data.Formatting.Duration;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency
{
    [CoreDataObjectListener("GWPHONECALL", EditingOnly = true)]
    public class PhoneCallStartEndConsistencyRuleListener : ConsistencyRuleListener
    {
        private readonly IDurationConverter _durationConverter;

        public PhoneCallStartEndConsistencyRuleListener(IDurationConverter durationConverter)
        {
            _durationConverter = durationConverter;
        }

        protected override IEnumerable<IConsistencyRule> CreateRules(IObjectTypeDefinition objectTypeDefinition)
        {
            // This is the same handler the task listener uses, but here it gets the phone call
            // start and end fields and a one-minute span instead of one day; the trailing flags
            // are identical.
            yield return new StartEndDurationDataObjectConsistencyRuleHandler(_durationConverter, objectTypeDefinition, FieldNames.PhoneCall.Start, FieldNames.PhoneCall.End, FieldNames.Duration, TimeSpan.FromMinutes(1), true, false, false);
        }
    }
}
