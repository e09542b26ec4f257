/*
 * Describes one node of a string suggestion tree: its display value, path, selection flags and an
 * optional value in the database language. GetDatabaseLanguageValue returns that database value
 * when it is present and falls back to Value otherwise. Equality compares Value, Path, Selectable
 * and IsMultiSelect, and ignores ChildrenMultiSelect and the database value. The hash uses only
 * Path, so any two equal nodes get the same hash.
 */
namespace LorleRix.DomainEntity.Schema
{
    public class StringTreeSuggestNodeDescription
    {
        private readonly string _databaseLanguageValue;

        public string Value { get; }
        public string Path { get; }
        public bool Selectable { get; }
        public bool IsMultiSelect { get; }
        public bool ChildrenMultiSelect { get; }
        /// <summary>
        /// An empty string counts as absent just like null, so an empty database value falls back
        /// to Value.
        /// </summary>
        public bool HasDatabaseLanguageValue => !string.IsNullOrEmpty(_databaseLanguageValue);

        public StringTreeSuggestNodeDescription(
            string value,
            string path,
            bool selectable,
            bool isMultiSelect,
            bool childrenMultiSelect,
            string databaseLanguageValue)
        {
            Value = value;
            Path = path;
            Selectable = selectable;
            IsMultiSelect = isMultiSelect;
            ChildrenMultiSelect = childrenMultiSelect;
            _databaseLanguageValue = databaseLanguageValue;
        }

        /// <summary>
        /// For example, value "A" with database value "B" returns "B", but with a null or empty
        /// database value it returns "A".
        /// </summary>
        public string GetDatabaseLanguageValue()
        {
            if (HasDatabaseLanguageValue) return _databaseLanguageValue;

            return Value;
        }

        public override bool Equals(object obj)
        {
            var other = obj as StringTreeSuggestNodeDescription;

            if (other == null)
            {
                return false;
            }

            // ChildrenMultiSelect and the database-language value do not take part, so nodes that
            // differ only in those compare equal.
            return IsValueEqual(other)
                   && IsPathEqual(other)
                   && other.Selectable == Selectable
                   && other.IsMultiSelect == IsMultiSelect;
        }

        private bool IsPathEqual(StringTreeSuggestNodeDescription other)
        {
            // Null-safe check: two null paths are equal, and one null path never equals a non-null
            // one.
            if (other.Path == null)
            {
                return Path == null;
            }

            // string.Equals here is ordinal and case-sensitive.
            return other.Path.Equals(Path);
        }

        private bool IsValueEqual(StringTreeSuggestNodeDescription other)
        {
            // Same null handling as IsPathEqual, applied to Value.
            if (other.Value == null)
            {
                return Value == null;
            }

            return other.Value.Equals(Value);
        }

        public override int GetHashCode()
        {
            // All nodes with a null path share hash 0.
            if (Path == null)
            {
                return 0;
            }

            return Path.GetHashCode();
        }

        public bool DatabaseLanguageValueEquals(string databaseLanguageValue)
        {
            // Compares the effective value, with the fallback to Value applied, using ordinal
            // comparison; if both sides are null the result is true.
            return string.Equals(GetDatabaseLanguageValue(), databaseLanguageValue);
        }
    }
}
