/*
 * Holds one CSS selector with its property/value pairs and a flag that sorts it into custom or
 * standard output. Adding a property that is already present replaces its value instead of
 * duplicating it.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.WebApp.Styling
{
    public class StyleCollection
    {
        internal string Selector { get; }
        internal bool IsCustomStyle { get; }
        internal IReadOnlyDictionary<string, string> Styles => _styles;

        private readonly Dictionary<string, string> _styles = new Dictionary<string, string>();

        internal StyleCollection(string selector, bool isCustomStyle)
        {
            Selector = selector;
            IsCustomStyle = isCustomStyle;
        }

        public void AddStyle(string propertyName, string value)
        {
            _styles[propertyName] = value;
        }
    }
}
