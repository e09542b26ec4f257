/*
 * Link field mode for linked selects: default, always include or never include.
 */
namespace LorleRix.Backend.Services.Querying.SqlBuilder
{
	public enum SqlQueryLinkFieldInclusion
	{
		Default,
		AlwaysInclude,
		NeverInclude
	}
}
