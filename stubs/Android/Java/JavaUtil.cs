// Stand-in for the Android host API: java.util (Date).
using System;
using Android.Runtime;

namespace Java.Util
{
    [Register("java/util/Date", DoNotGenerateAcw = true)]
    public class Date : Java.Lang.Object
    {
        public Date()
            : this(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds())
        {
        }

        public Date(long milliseconds)
        {
            Time = milliseconds;
        }

        public long Time { get; set; }

        public bool After(Date when) => Time > when.Time;

        public bool Before(Date when) => Time < when.Time;
    }
}
