/*
 * Ties the backend to the EnvironmentRestClient given to the constructor and stored in apiClient,
 * and exposes that client's connection description and URLs as read-only properties.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using System.Net.Http;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Calls;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.EnumValues;
using LorleRix.DomainEntity.Exceptions;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Security;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.Backend
{
	public abstract partial class OnlineBackendBase : RestBackend<IOnlineBackend>, IOnlineBackend
	{
		public OnlineBackendBase(EnvironmentRestClient environmentRestClient)
		{
			apiClient = environmentRestClient;
		}

		/// <summary>
		/// These properties read apiClient on each access instead of keeping copies made at
		/// construction.
		/// </summary>
		public string ConnectionTypeDescription => apiClient.ConnectionTypeDescription;
		public override string EnvironmentUrl => apiClient.EnvironmentUrl;
		public override string WebClientUrl => apiClient.WebClientUrl;
	}
}
