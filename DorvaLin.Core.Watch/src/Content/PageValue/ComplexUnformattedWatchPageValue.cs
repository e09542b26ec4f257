/*
 * Groups a format string with the page values it uses, left unformatted; the params constructor
 * casts its array so the IEnumerable overload stores it directly.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Watch.Content.PageValue
{
    public class ComplexUnformattedWatchPageValue : WatchPageValue
    {
        public string Format { get; }
        public IEnumerable<WatchPageValue> Values { get; }

        public ComplexUnformattedWatchPageValue(string format, IEnumerable<WatchPageValue> values)
        {
            Format = format;
            Values = values;
        }

        /// <summary>
        /// The cast to IEnumerable picks the other constructor, so the array is stored as passed.
        /// </summary>
        public ComplexUnformattedWatchPageValue(string format, params WatchPageValue[] values)
            : this(format, (IEnumerable<WatchPageValue>)values)
        {
        }
    }
}
