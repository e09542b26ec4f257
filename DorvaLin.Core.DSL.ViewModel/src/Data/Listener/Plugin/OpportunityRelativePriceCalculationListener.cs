/*
 * Keeps an opportunity's relative amount equal to total amount times probability percent, rounded
 * to the relative amount field's scale. OnCreate stores the three fields and hooks one handler to
 * total amount and probability. When session settings disable opportunity calculation, nothing is
 * stored or hooked.
 */
using System;

using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;

using LorleRix.DomainEntity;

using MidpointRounding = System.MidpointRounding;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("GWOPPORTUNITY", EditingOnly = true)]
    public class OpportunityRelativePriceCalculationListener : CoreDataObjectListenerBase
    {
        public OpportunityRelativePriceCalculationListener(ISession session)
        {
            _session = session;
        }

        public override void OnCreate(ICoreDataObject coreDataObject)
        {
            if (_session.Settings.Opportunity?.DisableOpportunityCalculation ?? false)
            {
                return;
            }

            _totalAmountField = coreDataObject[FieldNames.Opportunity.TotalAmount];
            _probabilityField = coreDataObject[FieldNames.Opportunity.Probability];
            _relativeAmountField = coreDataObject[FieldNames.Opportunity.RelativeAmount];

            _totalAmountField.ValueChanged += RecalculateRelativeAmount;
            _probabilityField.ValueChanged += RecalculateRelativeAmount;
        }

        private void RecalculateRelativeAmount(
            object sender,
            ValueChangedEventArgs eventargs)
        {
            decimal? totalAmount = _totalAmountField.GetValue<decimal?>();
            var probability = _probabilityField.GetValue<int?>();

            // If either input is null the relative amount is left as it is, not cleared.
            if (!totalAmount.HasValue || !probability.HasValue)
            {
                return;
            }

            // Example: total 1000.50 and probability 25 give 25012.5 / 100 = 250.125. With scale
            // 2, AwayFromZero rounds this to 250.13, where banker's rounding would give 250.12.
            decimal? relativeAmount = totalAmount.Value * probability.Value / 100;
            relativeAmount = AdjustScale(relativeAmount, _relativeAmountField.Definition);
            _relativeAmountField.SetValue(relativeAmount);
        }

        private decimal? AdjustScale(decimal? value, DSL.Model.Data.IFieldDefinition fieldDefinition)
        {
            // Rounding happens only when the field defines a non-negative scale; otherwise the
            // unrounded quotient is stored.
            if (value.HasValue && fieldDefinition?.Scale.HasValue == true && fieldDefinition.Scale >= 0)
            {
                return Math.Round(value.Value, fieldDefinition.Scale.Value, MidpointRounding.AwayFromZero);
            }

            return value;
        }

        private readonly ISession _session;
        /// <summary>
        /// These hold the fields of the object most recently passed to OnCreate. The handler reads
        /// them rather than the event's sender.
        /// </summary>
        private ICoreField _totalAmountField;
        private ICoreField _probabilityField;
        private ICoreField _relativeAmountField;
    }
}
