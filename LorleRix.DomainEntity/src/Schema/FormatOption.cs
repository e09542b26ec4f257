/*
 * Formatting flags, one bit each, so options combine by bitwise OR.
 */
using System;

namespace LorleRix.DomainEntity.Schema
{
	[Flags]
	public enum FormatOption
	{
		NONE = 0x0,
		DURATION = 0x1,
		HIDE_SECONDS = 0x2,
		PERSONDAYSITD = 0x4,
		PERSONDAYSCAS = 0x8,
		HTML_ENABLED = 0x10
	}
}
