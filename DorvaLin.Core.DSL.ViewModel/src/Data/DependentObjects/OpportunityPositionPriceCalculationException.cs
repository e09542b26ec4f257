/*
 * Wraps a failure in opportunity position price calculation with a fixed message and keeps the
 * cause as the inner exception. Callers set the display text and the retry flag.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public class OpportunityPositionPriceCalculationException : Exception
    {
        public String ErrorMessageToDisplay { get; set; }
        public Boolean Retriable { get; set; }

        public OpportunityPositionPriceCalculationException(Exception exception)
            : base("Failed to calculate the prices for the opportunity position.", exception)
        {
        }
    }
}
