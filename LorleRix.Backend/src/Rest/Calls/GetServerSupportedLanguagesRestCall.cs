/*
 * Describes a GET of the server's supported languages at the languages path, carrying an
 * If-None-Match ETag through IETagRestCall.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("languages")]
	public class GetServerSupportedLanguagesRestCall : XrmRestCall<ServerSupportedLanguageList>, IETagRestCall
	{
		public string IfNoneMatchEtag { get; set; }
	}
}
