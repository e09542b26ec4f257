/*
 * Read-only collection of Salutations backed by an array and serialized through
 * SalutationsCollectionConverter. The sequence constructor takes a snapshot with ToArray, so later
 * changes to the source don't show here; the default constructor gives an empty collection with
 * Count 0.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using System.Linq;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [PublicAPI]
	[JsonConverter(typeof(SalutationsCollectionConverter))]
	public class SalutationsCollection : IReadOnlyCollection<Salutations>
	{
		private readonly Salutations[] _salutations;
	    public int Count => _salutations.Length;

        public SalutationsCollection()
		{
			_salutations = new Salutations[0];
		}

	    /// <summary>
	    /// A null sequence throws, because ToArray is called on it.
	    /// </summary>
	    public SalutationsCollection(IEnumerable<Salutations> salutations)
	    {
	        _salutations = salutations.ToArray();
	    }

	    public IEnumerator<Salutations> GetEnumerator()
		{
			return _salutations.AsEnumerable().GetEnumerator();
		}

	    IEnumerator IEnumerable.GetEnumerator()
	    {
	        return GetEnumerator();
	    }
    }
}
