/*
 * A query parameter with an empty value and IncludeIfEmpty set, so that
 * QueryParameterCollection.Assemble writes only its key; it can be switched off by a property of a
 * REST call.
 */
using LorleRix.Backend.Rest;
using LorleRix.Backend.Rest.Attributes;

namespace LorleRix.Backend.Http
{
  public class QueryFlag : QueryParameter
  {
    private readonly string _conditionPropertyName;
    private bool _include = true;

    public QueryFlag(string key, string conditionPropertyName = "") : base(key, "", true)
    {
      _conditionPropertyName = conditionPropertyName;
    }

    public bool EvaluateConditionParameters(RestCallBase restCall)
    {
      // With no condition property the flag stays included; with one, the call's property value is
      // cast to bool, decides inclusion, and is remembered.
      if (!string.IsNullOrWhiteSpace(_conditionPropertyName))
        _include = (bool)restCall.GetPropertyValue(_conditionPropertyName);
      return _include;
    }
  }
}
