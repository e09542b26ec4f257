/*
 * Exception whose message names an indexed field that defines no maximum index.
 */
using System;

namespace LorleRix.DomainEntity
{
	public class InvalidFieldIndexException : Exception
	{
		public InvalidFieldIndexException(string fieldName)
			: base("The indexed field " + fieldName + " does not define a maximum index.")
		{
		}
	}
}
