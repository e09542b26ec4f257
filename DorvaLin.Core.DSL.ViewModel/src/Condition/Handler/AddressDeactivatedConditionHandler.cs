/*
 * Registered under the condition identifier in its attribute, this handler reports whether an
 * address data object is flagged deactivated, reading one field that it also lists as its only
 * dependency.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Condition.Handler
{
    [HandlerForCondition("dorvalin.internal.AddressDeactivatedConditionHandler")]
    public class AddressDeactivatedConditionHandler : FieldListeningConditionHandlerBase
    {
        #region Overrides of FieldListeningConditionHandlerBase

        protected override bool CalculateConditionResult(ICoreDataObject coreDataObject, IProgressTracker progressTracker)
        {
            // The value is read as a non-nullable bool and dereferenced without null checks, so
            // both the data object and its Deactivated field must be present.
            return coreDataObject[FieldNames.Address.Deactivated].GetValue<bool>();
        }

        protected override IEnumerable<FieldName> Fields { get; } = new[]
                                                                    {
                                                                        FieldNames.Address.Deactivated
                                                                    };

        #endregion
    }
}
