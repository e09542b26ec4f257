/*
 * Pairs a start and end DateTime, both fixed once the constructor sets them.
 */
using System;

namespace DorvaLin.Core.Storage.LegacySync.Synchronizers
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
