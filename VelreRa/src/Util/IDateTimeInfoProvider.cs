/*
 * Exposes the current date, time and time of day.
 */
using System;

namespace VelreRa.Util
{
	public interface IDateTimeInfoProvider
	{
		DateTime Today { get; }
		DateTime Now { get; }
		TimeSpan TimeOfDay { get; }
	}
}
