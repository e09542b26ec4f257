/*
 * Keeps an ordered list of HTTP headers in which a name may appear more than once, and matches
 * names without regard to case. The backing list is created only when the first header is added.
 * Until then every read, count and removal treats the collection as empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LorleRix.Backend.Http
{
    public sealed class HttpHeaderCollection : IReadOnlyHttpHeaderCollection
    {
        /// <summary>
        /// HttpResponse uses this shared instance when it is given no headers, and it is exposed
        /// only through the read-only interface.
        /// </summary>
        public static readonly IReadOnlyHttpHeaderCollection Empty = new HttpHeaderCollection();

        /// <summary>
        /// Stays null until Add or AddAll runs, so each member checks for null instead of
        /// allocating up front.
        /// </summary>
        private List<HttpHeader> _list;

        public int Count => _list?.Count ?? 0;

        public HttpHeaderCollection()
        {
        }

        public HttpHeaderCollection(IEnumerable<HttpHeader> headers)
        {
            AddAll(headers);
        }

        /// <summary>
        /// Returns the earliest-added header whose name matches, ignoring case. For example, with
        /// "Accept" added and then "accept", the first one's value comes back. When nothing
        /// matches, value is null and the result is false.
        /// </summary>
        public bool TryGetFirstValue(string name, out string value)
        {
            value = default(string);

            var header = _list?.FirstOrDefault(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase));
            if (header == null) return false;

            value = header.Value;
            return true;
        }

        public IEnumerable<HttpHeader> Get(string name)
        {
            // Where is deferred, so the list is filtered when the result is enumerated, not when
            // Get returns, and results come in insertion order.
            return _list == null ? Enumerable.Empty<HttpHeader>() : _list.Where(header => string.Equals(header.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public bool Contains(string name)
        {
            return _list?.Any(header => string.Equals(header.Name, name, StringComparison.OrdinalIgnoreCase)) == true;
        }

        public void Add(string name, string value)
        {
            Add(new HttpHeader(name, value));
        }

        public void Add(HttpHeader header)
        {
            if (_list == null) _list = new List<HttpHeader>();
            _list.Add(header);
        }

        public void AddAll(IEnumerable<HttpHeader> headers)
        {
            if (_list == null) _list = new List<HttpHeader>();
            _list.AddRange(headers);
        }

        public bool Remove(HttpHeader header)
        {
            // Removes only the first entry that equals header under HttpHeader's own equality.
            return _list?.Remove(header) == true;
        }

        public int RemoveAll(string name)
        {
            // Returns how many headers were removed, which is 0 when nothing was ever added.
            return _list?.RemoveAll(header => string.Equals(header.Name, name, StringComparison.OrdinalIgnoreCase)) ?? 0;
        }

        public int RemoveAll(Predicate<HttpHeader> match)
        {
            return _list?.RemoveAll(match) ?? 0;
        }

        public IEnumerator<HttpHeader> GetEnumerator()
        {
            return (_list ?? Enumerable.Empty<HttpHeader>()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
