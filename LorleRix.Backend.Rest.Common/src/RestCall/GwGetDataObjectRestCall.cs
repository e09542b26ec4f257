/*
 * Fetches a data object by object type and gguid, tagged with query parameter
 * include-syncrecord-permissions=true; both arguments pass unchanged to the base constructor.
 */
using VelreRa.Attributes;

namespace LorleRix.Backend.Rest.Common.RestCall
{
	[QueryParameter("include-syncrecord-permissions", "true")]
	public class GwGetDataObjectRestCall : GetDataObjectRestCallBase
	{
		public GwGetDataObjectRestCall( string objectType, string gguid ) :
			base( objectType, gguid )
		{

		}
	}
}
