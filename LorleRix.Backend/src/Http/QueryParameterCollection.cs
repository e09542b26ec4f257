/*
 * A list of query parameters that assembles them into a query string, joined by '&' and without a
 * leading '?'.
 */
using System.Collections.Generic;
using System.Text;

namespace LorleRix.Backend.Http
{
  public class QueryParameterCollection: List<QueryParameter>
  {
    public void Add(string key, string value, bool includeIfEmpty = false)
    {
      Add(new QueryParameter(key, value, includeIfEmpty));
    }

    public string Assemble()
    {
      var builder = new StringBuilder();
      foreach (var parameter in this)
      {
        // Entries with a blank key are dropped entirely.
        if (string.IsNullOrWhiteSpace(parameter.Key))
          continue;
        
        var valueEmpty = string.IsNullOrWhiteSpace(parameter.Value);
        
        // A blank value is dropped unless IncludeIfEmpty is set, in which case only the key is
        // written; e.g. (a,"1"), (b,""), (c,"" included) give "a=1&c".
        if (valueEmpty && !parameter.IncludeIfEmpty)
          continue;
        
        if (builder.Length > 0)
          builder.Append("&");
        // Keys are trimmed, but values are written as stored, so any escaping must already have
        // been applied.
        builder.Append(parameter.Key.Trim());
        builder.Append(valueEmpty ? "" : "=");
        if (!valueEmpty)
          builder.Append(parameter.Value);
      }
      return builder.ToString();
    }
  }
}
