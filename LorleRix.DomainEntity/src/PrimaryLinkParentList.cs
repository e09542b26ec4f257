/*
 * A List of PrimaryLinkParent that serializes through PrimaryLinkParentListConverter.
 */
using System.Collections.Generic;
using VelreRa.Extensions;
using Newtonsoft.Json;
using LorleRix.DomainEntity.EntityConverter;

namespace LorleRix.DomainEntity
{
	[JsonConverter(typeof(PrimaryLinkParentListConverter))]
	public class PrimaryLinkParentList : List<PrimaryLinkParent>
	{
		public PrimaryLinkParentList()
		{
		}

		public PrimaryLinkParentList(IEnumerable<PrimaryLinkParent> collection)
			: base(collection)
		{
		}

		/// <summary>
		/// Returns a new list holding the same element references. The elements are not cloned, so
		/// changing a property on one shows up in both lists.
		/// </summary>
		public PrimaryLinkParentList Copy()
		{
			var plpByGuidList = new PrimaryLinkParentList();
			plpByGuidList.AddRange(this);
			return plpByGuidList;
		}
	}
}
