/*
 * Describes a GET of suggested records for one module, pinned to server interface version v7.0,
 * with the module from the constructor named in the path template.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestServerInterfaceVersion("v7.0")]
	[RestPath("myday/module/{Module}")]
	public class GetSuggestedRecordsRestCall : XrmRestCall<SuggestedDataObjectList>
	{
		private string Module { get; }

		public GetSuggestedRecordsRestCall(string module)
		{
			Module = module;
		}
	}

}
