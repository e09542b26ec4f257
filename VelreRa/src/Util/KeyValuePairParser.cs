/*
 * Splits a string into items on one separator, then splits each item into key and value on
 * another, and stores the trimmed pairs in a dictionary that lookups read. Parse may be called
 * several times: pairs accumulate, and a repeated key keeps its latest value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelreRa.Util
{
    /// <summary>
    /// Usage:
    /// var parser = new KeyValuePairParser(';', '=');
    /// parser.Parse("formatFilter=Presentation;   assocs=typedRef;    display=tree");
    /// 
    /// var formatFilter = parser["formatFilter"];
    /// var display = parser["display"];
    /// var nothing = parser["xxx"];
    /// </summary>
    public class KeyValuePairParser
    {
        private readonly Dictionary<string, string> _parts = new Dictionary<string, string>();
        private readonly char _itemSeparator;
        private readonly char _valueSeparator;

        public KeyValuePairParser(char itemSeparator, char valueSeparator)
        {
            _itemSeparator = itemSeparator;
            _valueSeparator = valueSeparator;
        }

        public bool AllowEmptyValues { get; set; }

        public void Parse(string @string)
        {
            // Empty items from doubled or trailing item separators are dropped. An item of only
            // spaces is kept and then fails the key check.
            var items = @string.Split(new[] { _itemSeparator }, StringSplitOptions.RemoveEmptyEntries);
            // Only the first two parts of an item count: with '=' as the value separator, "a=b=c"
            // stores key "a" with value "b".
            foreach (var splitItem in items.Select(part => part.Split(_valueSeparator)))
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(splitItem[0]))
                    {
                        throw new ArgumentException("wrong format");
                    }

                    // With AllowEmptyValues off, an item lacking a value separator makes
                    // splitItem[1] throw, and the catch turns that into the same
                    // ArgumentException. With it on, the short-circuit skips that index and an
                    // empty value is stored.
                    if (!AllowEmptyValues && string.IsNullOrWhiteSpace(splitItem[1]))
                    {
                        throw new ArgumentException("wrong format");
                    }

                    var key = splitItem[0].Trim();

                    if (_parts.ContainsKey(key))
                    {
                        _parts.Remove(key);
                    }

                    _parts.Add(key, splitItem.Length > 1 ? splitItem[1].Trim() : string.Empty);

                }
                catch (IndexOutOfRangeException)
                {
                    throw new ArgumentException("wrong format");
                }
            }
        }

        public string this[string item]
        {
            get
            {
                // A missing key and a key with an empty value both read as empty; Contains tells
                // them apart.
                if (!_parts.ContainsKey(item))
                {
                    return string.Empty;
                }

                return _parts[item];
            }

        }

        public bool Contains(string key)
        {
            return _parts.ContainsKey(key);
        }
    }
}
