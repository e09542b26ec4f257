/*
 * Immutable pair of start and end dates that the time frame sync hands to its provider.
 */
using System;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal class TimeFrame
    {
        public readonly DateTime Start;
        public readonly DateTime End;

        public TimeFrame(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }
    }
}
