namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency
{
    using System;
    using System.Collections.Generic;

    using DorvaLin.Core.Framework.Data.Formatting.Duration;
    using DorvaLin.Core.Framework.Data.Listener;
    using DorvaLin.Core.DSL.Model.Data;
    using DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules;
    using LorleRix.Backend.Server;
    using static LorleRix.DomainEntity.FieldNames;

    /// <summary>
    /// Differs from the Gw listener only in Backend here and in the second of the three flags,
    /// which is false in this class.
    /// </summary>
    [CoreDataObjectListener("TODO", Backend = XrmBackend.Open, EditingOnly = true)]
    public class TodoStartEndCalculationListenerOpen : ConsistencyRuleListener
    {
        private readonly IDurationConverter _durationConverter;

        
        public TodoStartEndCalculationListenerOpen(IDurationConverter durationConverter)
        {
            _durationConverter = durationConverter;
        }


        /// <summary>
        /// A single rule keeps start, end and duration in step; a date that the other one passes is put
        /// one day away from it.
        /// </summary>
        protected override IEnumerable<IConsistencyRule> CreateRules(
                IObjectTypeDefinition objectTypeDefinition)
        {
            // Passed as the span argument of the handler, right after the three field names.
            TimeSpan? maxSpan = TimeSpan.FromDays(1.0);

            // Because the method is an iterator, a fresh handler is built on each enumeration of
            // the returned sequence.
            yield return new StartEndDurationDataObjectConsistencyRuleHandler(_durationConverter,
                    objectTypeDefinition,
                    StartDt,
                    EndDt,
                    Duration,
                    maxSpan,
                    false,
                    false,
                    false);
        }
    }
}
