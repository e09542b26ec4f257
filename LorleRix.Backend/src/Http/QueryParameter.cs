/*
 * Holds one key/value query pair and whether it is still written when its value is blank.
 */
using System;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Attributes;

namespace LorleRix.Backend.Http
{
  public class QueryParameter : IEquatable<QueryParameter>
  {
    public string Key { get; set; }
    public string Value { get; set; }
    public bool IncludeIfEmpty { get; set; }
    
    public QueryParameter(string key, string value, bool includeIfEmpty)
    {
      Key = key;
      Value = value;
      IncludeIfEmpty = includeIfEmpty;
    }

    /// <summary>
    /// Replaces placeholders in Value using the REST call, then percent-escapes the result in
    /// place, e.g. "a b" becomes "a%20b"; it mutates this instance and returns it.
    /// </summary>
    public QueryParameter SubstituteValueParameters(RestCallBase restCall)
    {
      var value = restCall.Substitute(Value);
      Value = value != null ? Uri.EscapeDataString(value) : null;

      return this;
    }

    public bool Equals(QueryParameter other)
    {
      // Two parameters are equal when both Key and Value match exactly, case-sensitively.
      return Key.Equals(other.Key) && Value.Equals(other.Value);
    }
  }
}
