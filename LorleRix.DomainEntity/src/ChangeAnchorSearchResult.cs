/*
 * Immutable search result: a flag telling whether anything was found, plus a latitude and a
 * longitude.
 */
using Newtonsoft.Json;

namespace LorleRix.DomainEntity
{
	public class ChangeAnchorSearchResult
	{
		public bool HasSearchResult { get; }
		public double Latitude { get; }
		public double Longitude { get; }

		public ChangeAnchorSearchResult(bool hasSearchResult, double latitude, double longitude)
		{
			HasSearchResult = hasSearchResult;
			Latitude = latitude;
			Longitude = longitude;
		}
	}
}
