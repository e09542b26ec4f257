using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// The base name of a field that stands several times with a 1-based index appended
    /// (PHONEFIELDSTR1 ... PHONEFIELDSTR10).
    /// </summary>
    public class IndexedFieldName
    {
        private readonly FieldName _baseName;
        private readonly int? _maxFieldIndex;

        public IndexedFieldName(FieldName baseName, int maxFieldIndex)
        {
            _baseName = baseName;
            _maxFieldIndex = maxFieldIndex;
        }

        public IndexedFieldName(FieldName baseName)
        {
            _baseName = baseName;
        }

        public FieldName Name => _baseName;

        /// <summary>
        /// Throws InvalidFieldIndexException when no maximum index is defined.
        /// </summary>
        public int MaxFieldIndex
        {
            get
            {
                if (_maxFieldIndex == null)
                {
                    throw new InvalidFieldIndexException(_baseName);
                }
                return _maxFieldIndex.Value;
            }
        }

        public IEnumerable<int> FieldIndices => Enumerable.Range(1, MaxFieldIndex);

        public IEnumerable<FieldName> AllFieldNames => FieldIndices.Select(Index);

        public FieldName Index(int fieldIndex)
        {
            return _baseName + fieldIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return _baseName;
        }
    }
}
