/*
 * Returns fixed product keys: the client-specific key when it is preferred and set, otherwise the
 * general key, with the client version appended after a semicolon when asked.
 */
namespace LorleRix.Backend.Rest
{
	public class StaticProductKeyProvider : IProductKeyProvider
	{
		private readonly string _productKey;
		private readonly string _clientSpecificProductKey;
		private readonly string _clientVersion;

		public StaticProductKeyProvider(string productKey, string clientSpecificProductKey = null, string clientVersion = null)
		{
			_productKey = productKey;
			_clientSpecificProductKey = clientSpecificProductKey;
			_clientVersion = clientVersion;
		}

		public string Get(bool clientSpecificKeyPreferred, bool includeClientVersion)
		{
			var productKey = clientSpecificKeyPreferred && !string.IsNullOrEmpty(_clientSpecificProductKey) ? _clientSpecificProductKey : _productKey;

			if (includeClientVersion && !string.IsNullOrEmpty(_clientVersion))
			{
				// E.g. keys K and C with version V: Get(true, true) gives "C;V", and Get(true,
				// false) with no client key gives "K".
				productKey += ";" + _clientVersion;
			}
			return productKey;
		}
	}
}
