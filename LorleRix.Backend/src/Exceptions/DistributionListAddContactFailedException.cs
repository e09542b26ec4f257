/*
 * Reports a failed add of a contact to a distribution list, with or without the exception that
 * caused it.
 */
using System;

namespace LorleRix.Backend.Exceptions
{
    public class DistributionListAddContactFailedException : BackendException
    {
        /// <summary>
        /// Chains with a null inner exception, for failures that have no cause to attach.
        /// </summary>
        public DistributionListAddContactFailedException() : this(null)
        {
        }

        public DistributionListAddContactFailedException(Exception innerException) : base(
            "Failed adding contact to a distribution list.",
            innerException)
        {
        }
    }
}
