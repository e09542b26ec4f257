/*
 * Queues actions on a given Looper's thread, either now or after a delay, by creating a fresh
 * Handler bound to that looper for every call.
 */
using Android.OS;
using System;

namespace DorvaLin.Android.Core.Util
{
    public static class ActionExtensions
    {
        public static void PostAction(this Looper looper, Action action)
        {
            CreateHandler(looper).Post(action);
        }

        public static void PostActionDelayed(this Looper looper, Action action, TimeSpan delay)
        {
            // The cast truncates to whole milliseconds, so a delay of 1.9 ms posts after 1 ms.
            CreateHandler(looper).PostDelayed(action, (long)delay.TotalMilliseconds);
        }

        private static Handler CreateHandler(Looper looper)
        {
            return new Handler(looper);
        }
    }
}
