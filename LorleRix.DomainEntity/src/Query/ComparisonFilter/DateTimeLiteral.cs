/*
 * Three named relative days, Today, Tomorrow and Yesterday, as enum values.
 */
namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
	public enum DateTimeLiteral
	{
		Today,
		Tomorrow,
		Yesterday,
	}
}
