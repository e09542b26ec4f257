/*
 * List of server languages that Newtonsoft handles as a JSON array, with an ETag carried beside
 * the entries.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity
{
    [PublicAPI]
	[JsonArray]
	public class ServerSupportedLanguageList : List<ServerSupportedLanguage>, IETagObject
	{
        public string ETag { get; set; }
    }
}
