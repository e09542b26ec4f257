/*
 * Abstract key/value class attribute read by GetStringAttributes. Value defaults to empty and may
 * contain {Name} placeholders.
 */
using System;

namespace LorleRix.Backend.Rest.Attributes
{
    public abstract class StringPairAttribute : Attribute
    {
        public string Key { get; }
        public string Value { get; }
        public bool ExcludeIfEmpty { get; set; }

        protected StringPairAttribute(string key, string value = "")
        {
            Key = key;
            Value = value;
        }
    }
}
