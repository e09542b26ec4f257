/*
 * Backend error for a failed attempt to remove a contact from a distribution list. The
 * parameterless constructor chains to the other with a null inner exception, so both share one
 * fixed message.
 */
using System;

namespace LorleRix.Backend.Interface.Http.Exception
{
    public class DistributionListRemoveContactFailedException : BackendException
    {
        public DistributionListRemoveContactFailedException() : this(null)
        {
        }

        public DistributionListRemoveContactFailedException(System.Exception innerException) : base("Error occured during remove contact from a distribution list", innerException)
        {
        }
    }
}
