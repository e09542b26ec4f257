/*
 * Declares read-only header lookup by name, where one name can map to several headers.
 */
using System.Collections.Generic;

namespace LorleRix.Backend.Http
{
    public interface IReadOnlyHttpHeaderCollection : IReadOnlyCollection<HttpHeader>
    {
        bool TryGetFirstValue(string name, out string value);
        IEnumerable<HttpHeader> Get(string name);
        bool Contains(string name);
    }
}
