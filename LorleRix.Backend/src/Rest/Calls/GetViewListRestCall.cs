/*
 * Describes a GET of the views defined for one object type, optionally limited to certain view
 * kinds and an entries-per-page count.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("type/{ObjectType}/view/list")]
	[QueryParameter("view-kind", "{ViewKinds}")]
	[QueryParameter("entries-per-page", "{EntriesPerPage}")]
	public class GetViewListRestCall : XrmRestCall<IViewObjectList>
	{
		public string ObjectType { get; }

		public string ViewKinds { get; }

		public int? EntriesPerPage { get; }

		public GetViewListRestCall(ObjectTypeName objectTypeName, IList<string> viewKinds = null, int? entriesPerPage = null)
		{
			ObjectType = objectTypeName;
			// Kinds are joined with commas, so [a, b] gives "a,b". A null or empty list leaves
			// ViewKinds null.
			if (viewKinds != null && viewKinds.Any())
			{
				ViewKinds = string.Join(",", viewKinds);
			}
			EntriesPerPage = entriesPerPage;
		}
	}
}
