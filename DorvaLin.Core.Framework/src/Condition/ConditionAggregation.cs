/*
 * Declares an aggregator of boolean condition functions that exposes one value and a change event.
 * Each added function returns a token, and its evaluation can be deferred.
 */
using System;

namespace DorvaLin.Core.Framework.Condition
{
    public delegate void ConditionValueChangedEventHandler(object sender, ConditionValueChangedArgs args);

    public interface IConditionAggregator
    {
        IConditionToken AddConditionFunc(Func<bool> conditionFunc, bool deferEvaluation = false);
        bool Value { get; }
        event ConditionValueChangedEventHandler ValueChanged;
    }
}
