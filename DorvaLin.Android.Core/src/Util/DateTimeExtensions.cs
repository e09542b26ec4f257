/*
 * Converts a Java date to a local DateTime by adding its milliseconds since the UTC Unix epoch to
 * that epoch, then converting to local time.
 */
using System;
using JavaDate = Java.Util.Date;

namespace DorvaLin.Android.Core.Util
{
    public static class DateTimeExtensions
    {
        public static DateTime ToDateTime(this JavaDate date)
        {
            DateTime dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            long curTime = date.Time;
            return dt1970.AddMilliseconds(curTime).ToLocalTime();
        }
    }
}
