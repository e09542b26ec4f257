/*
 * An exception type that carries only a message, optionally wrapping the exception that caused it.
 */
using System;

namespace LorleRix.DomainEntity.Query.OpenSqlFilter
{
	public class OpenSqlEvaluationException : Exception
	{
		public OpenSqlEvaluationException(string message) : base(message) { }
		public OpenSqlEvaluationException(string message, Exception innerException) : base(message, innerException) { }
	}
}
