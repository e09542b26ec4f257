/*
 * Fetches a data object by object type and gguid, tagged with query parameter
 * include-permissions=true; both arguments pass unchanged to the base constructor.
 */
using VelreRa.Attributes;

namespace LorleRix.Backend.Rest.Common.RestCall
{
	[QueryParameter( "include-permissions", "true" )]
	public class OpenGetDataObjectRestCall : GetDataObjectRestCallBase
	{
		public OpenGetDataObjectRestCall(string objectType, string gguid ) :
			base( objectType, gguid )
		{
		}
	}
}
