/*
 * Offers a search-only distribution list lookup that builds the same REST call as the paged
 * overload but sets just the search term, leaving query, paging, fields and smart tags at the
 * call's own defaults.
 */
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Calls;
using LorleRix.Backend.Rest.Calls.Tagging;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using LorleRix.DomainEntity.Query;
using LorleRix.Backend.Rest.Calls.Crafty.ContentPackages;
using LorleRix.Backend.Rest.Calls.Crafty;

namespace LorleRix.Backend
{
	public abstract partial class OnlineBackendBase
	{
		/*
		 * Calls which retrieve data about other readable data objects
		 */

		public Task<DataObjectList> GetDistributionLists(string searchTerm, CancellationToken? cancellationToken = null)
		{
			var call = new GetDistributionListsRestCall(QueryFilterSerializer, TeamFilterSerializer, SmartTagFilterSerializer)
			{
				SearchTerm = searchTerm
			};
			// The task is returned without awaiting, so this method adds no async state machine of
			// its own.
			return RunCallWithResultAsync(call, cancellationToken);
		}
	}
}
