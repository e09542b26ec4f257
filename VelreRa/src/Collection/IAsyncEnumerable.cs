/*
 * Non-generic enumerable whose enumerator advances asynchronously.
 */
using System.Collections.Generic;

namespace VelreRa.Collection
{
	public interface IAsyncEnumerable
	{
		IAsyncEnumerator GetEnumerator();
	}
}
