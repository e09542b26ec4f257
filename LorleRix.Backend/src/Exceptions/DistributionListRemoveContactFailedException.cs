/*
 * Reports a failed removal of a contact from a distribution list, with or without the exception
 * that caused it.
 */
using System;

namespace LorleRix.Backend.Exceptions
{
    public class DistributionListRemoveContactFailedException : BackendException
    {
        /// <summary>
        /// Chains with a null inner exception, for failures that have no cause to attach.
        /// </summary>
        public DistributionListRemoveContactFailedException() : this(null)
        {
        }

        public DistributionListRemoveContactFailedException(Exception innerException) : base(
            "Failed removing contact from a distribution list.",
            innerException)
        {
        }
    }
}
