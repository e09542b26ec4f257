/*
 * Backend error for a failed attempt to add a contact to a distribution list. The parameterless
 * constructor chains to the other with a null inner exception, so both share one fixed message.
 */
using System;

namespace LorleRix.Backend.Interface.Http.Exception
{
    public class DistributionListAddContactFailedException : BackendException
    {
        public DistributionListAddContactFailedException() : this(null)
        {
        }

        public DistributionListAddContactFailedException(System.Exception innerException) : base("Error occured during add contact to a distribution list", innerException)
        {
        }
    }
}
