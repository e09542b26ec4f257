/*
 * Holds public holidays as immutable name-and-date pairs and gathers them in a read-only
 * collection that carries the ETag of the answer it came from. JSON goes through the converter
 * named on the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LorleRix.DomainEntity.EntityConverter;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// A public holiday: its name and date.
    /// </summary>
    public class PublicHoliday
    {
        public string Name { get; }

        public DateTime Date { get; }

        public PublicHoliday(string name, DateTime date)
        {
            Name = name;
            Date = date;
        }
    }

    /// <summary>
    /// The public holidays of an interval ([{"Name", "Date"}, ...]). Serialised through
    /// PublicHolidayCollectionConverter.
    /// </summary>
    [JsonConverter(typeof(PublicHolidayCollectionConverter))]
    public class PublicHolidayCollection : IReadOnlyCollection<PublicHoliday>, IETagObject
    {
        private readonly List<PublicHoliday> _publicHolidays;

        public string ETag { get; set; }

        public PublicHolidayCollection()
        {
            _publicHolidays = new List<PublicHoliday>();
        }

        public PublicHolidayCollection(IEnumerable<PublicHoliday> publicHolidays)
        {
            // ToList copies the sequence once, so later changes to the source do not reach the
            // collection. A null source throws.
            _publicHolidays = publicHolidays.ToList();
        }

        public int Count => _publicHolidays.Count;

        public IEnumerator<PublicHoliday> GetEnumerator()
        {
            return _publicHolidays.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator hands out the same list enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
