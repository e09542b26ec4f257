/*
 * Untyped enumerator that advances by awaiting MoveNextAsync before reading Current.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelreRa.Collection
{
	public interface IAsyncEnumerator
	{
		object Current { get; }

		Task<bool> MoveNextAsync();
	}
}
