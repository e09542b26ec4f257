/*
 * Parameterless exception type derived from Exception, carrying no message or inner exception.
 */
using System;

namespace LorleRix.DomainEntity.Query
{
	public class InvalidFilterException : Exception
	{
		public InvalidFilterException()
		{
		}
	}
}
