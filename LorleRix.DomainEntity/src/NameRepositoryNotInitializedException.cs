/*
 * Exception type with the three usual constructors: none, a message, or a message plus an inner
 * exception; it adds no state.
 */
using System;

namespace LorleRix.DomainEntity
{
    public class NameRepositoryNotInitializedException : Exception
    {
        public NameRepositoryNotInitializedException()
        {
        }

        public NameRepositoryNotInitializedException(string message) : base(message)
        {
        }

        public NameRepositoryNotInitializedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
