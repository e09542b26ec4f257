/*
 * Wraps a failure in associating a product with an opportunity position with a fixed message, and
 * keeps the cause as the inner exception.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public class OpportunityPositionProductAssociationException : Exception
    {
        public String ErrorMessageToDisplay { get; set; }

        public OpportunityPositionProductAssociationException(Exception exception)
            : base("Failed to associate the product with the opportunity position.", exception)
        {
        }
    }
}
