/*
 * Keeps the net sum, gross sum and VAT fields of an expense object consistent while it is edited.
 * One rule recomputes the gross sum from the net sum and VAT, except for receipts. The other rule
 * recomputes the net sum from the gross sum and VAT, only for receipts. Each rule writes its
 * result inside BatchChange and skips certain batched change events.
 */
using DorvaLin.Core.Framework.Data;
using System.Collections.Generic;
using System;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Server;
using DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency.Rules;
using LorleRix.DomainEntity;
using System.Linq;
using DorvaLin.Core.DSL.ViewModel.Data.Util;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Consistency
{
	[CoreDataObjectListener("ITDSPESEN", Backend = XrmBackend.Gw, EditingOnly = true)]
	public class ExpensesBruttoNettoValueAddedTaxConsistencyRuleListenerGw : ConsistencyRuleListener
	{
        /// <summary>
        /// Both rules are returned regardless of the object type definition passed in.
        /// </summary>
        protected override IEnumerable<IConsistencyRule> CreateRules( IObjectTypeDefinition objectTypeDefinition )
		{
			yield return new InternalBruttoSumConsistencyRuleHandler();
            yield return new InternalNettoSumConsistencyRuleHandler();
		}

		private class InternalBruttoSumConsistencyRuleHandler : AbstractDataObjectConsistencyRule
		{
			/// <summary>
			/// Only a change of the net sum triggers this rule, so a VAT change alone does not
			/// recompute the gross sum.
			/// </summary>
			public InternalBruttoSumConsistencyRuleHandler() : base( new[] { FieldNames.Expenses.InternalSum } )
			{
			}

			protected override void OnChanged( CoreDataObjectFieldValuesChangedEventArgs eventArgs )
			{
				base.OnChanged( eventArgs );

			    // A batched event that changed both the net and the gross sum is ignored, so the
			    // gross value is not recomputed.
			    if (eventArgs.Batched && eventArgs.ChangedFieldNames.Contains(FieldNames.Expenses.InternalSum) && eventArgs.ChangedFieldNames.Contains(FieldNames.Expenses.InternalGrossSum))
			    {
                    return;
			    }

                // Receipts are left to the net rule, which derives the net sum from the gross sum
                // instead.
                if (ExpensesUtilGw.GetExpensesTypeFromCoreDataObject(CoreDataObject) == ExpensesType.Receipt)
                {
                    return;
                }

                var netSumOpt = CoreDataObject[FieldNames.Expenses.InternalSum].GetValue<decimal?>();
                var valueAddedTaxOpt = CoreDataObject[FieldNames.Expenses.ValueAddedTax].GetValue<decimal?>();

                // A missing or zero net sum forces the gross sum to 0, whatever the VAT.
                if (netSumOpt == null || netSumOpt == 0)
                {
                    SetGrossSumFieldValue( 0 );
                    return;
                }

                if (valueAddedTaxOpt == null || valueAddedTaxOpt == 0)
                {
                    SetGrossSumFieldValue( netSumOpt );
                    return;
                }

			    // The VAT percentage becomes a factor rounded to five decimals, e.g. 19 gives
			    // 0.19, so the factor is 1.19 and a net sum of 100 gives a gross sum of 119.00.
			    var vatFactor = decimal.One + System.Math.Round(valueAddedTaxOpt.Value / 100m, 5,
			                        MidpointRounding.AwayFromZero);

                var grossSum = System.Math.Round(netSumOpt.Value * vatFactor, 2, MidpointRounding.AwayFromZero);

                SetGrossSumFieldValue( grossSum );
            }

            private void SetGrossSumFieldValue(decimal? fieldValue)
            {
                // The null-conditional skips the write when no object is attached.
                CoreDataObject?.BatchChange(() => CoreDataObject[FieldNames.Expenses.InternalGrossSum].CheckRightAndSetValue(fieldValue));
            }
		}

        private class InternalNettoSumConsistencyRuleHandler : AbstractDataObjectConsistencyRule
        {
            /// <summary>
            /// Unlike the gross rule, this rule also reacts to VAT changes.
            /// </summary>
            public InternalNettoSumConsistencyRuleHandler() : base(new[] { FieldNames.Expenses.InternalGrossSum, FieldNames.Expenses.ValueAddedTax })
            {
            }

            protected override void OnChanged(CoreDataObjectFieldValuesChangedEventArgs eventArgs)
            {
                base.OnChanged(eventArgs);

                // Batched events are skipped if they touched the net sum, or if they changed
                // exactly the gross sum and nothing else.
                if (eventArgs.Batched && (eventArgs.ChangedFieldNames.Contains( FieldNames.Expenses.InternalSum ) || eventArgs.ChangedFieldNames.SequenceEqual(new[] { FieldNames.Expenses.InternalGrossSum } )))
                {
                    return;
                }

                if (ExpensesUtilGw.GetExpensesTypeFromCoreDataObject(CoreDataObject) != ExpensesType.Receipt)
                {
                    return;
                }

                var grossSumOpt = CoreDataObject[FieldNames.Expenses.InternalGrossSum].GetValue<decimal?>();
                var valueAddedTaxOpt = CoreDataObject[FieldNames.Expenses.ValueAddedTax].GetValue<decimal?>();

                // A missing or zero gross sum sets the net sum to 0; a missing or zero VAT copies
                // the gross sum unchanged.
                if (grossSumOpt == null || grossSumOpt == 0)
                {
                    SetNetSumFieldValue( 0 );
                    return;
                }

                if (valueAddedTaxOpt == null || valueAddedTaxOpt == 0)
                {
                    SetNetSumFieldValue( grossSumOpt);
                    return;
                }

                var vatFactor = decimal.One + System.Math.Round(valueAddedTaxOpt.Value / 100m, 5,
                                    MidpointRounding.AwayFromZero);

                // Dividing by the factor reverses the gross rule, e.g. 119 / 1.19 gives 100.00,
                // rounded to two decimals away from zero.
                var grossSum = System.Math.Round(grossSumOpt.Value / vatFactor, 2, MidpointRounding.AwayFromZero);

                SetNetSumFieldValue( grossSum );
            }

            private void SetNetSumFieldValue( decimal? fieldValue )
            {
                CoreDataObject?.BatchChange( () => CoreDataObject[FieldNames.Expenses.InternalSum].CheckRightAndSetValue( fieldValue ) );
            }
        }
    }
}
