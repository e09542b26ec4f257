/*
 * Reports the distribution list type for one backend. It prefers the default type from the
 * session's general settings and falls back to a fixed constant when that setting is missing or
 * empty; empty types count as the default type.
 */
using LorleRix.Backend.Session;

namespace LorleRix.Backend.Services.DistributionLists
{
	public class GwBackendDistributionListHandler : IBackendDistributionListHandler
	{
		private const string FALLBACK_TYPE = "ZALDETOR genesisWorld";

		private readonly IBackendSession _backendSession;

		public GwBackendDistributionListHandler(IBackendSession backendSession)
		{
			_backendSession = backendSession;
		}

		public bool AssumeEmptyTypeAsDefaultType => true;

		public string NativeDistributionListType => GetNativeType();

		private string GetNativeType()
		{
			var preferredType = _backendSession.Metadata.GeneralSettings?.DefaultDistributionListType;
			if (!string.IsNullOrEmpty(preferredType))
			{
				return preferredType;
			}

			return FALLBACK_TYPE;
		}
	}
}
