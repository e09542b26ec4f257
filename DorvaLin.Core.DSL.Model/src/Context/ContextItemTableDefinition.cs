using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Context
{
    /// <summary>
    /// A table model definition based on an existing context item.
    /// </summary>
    public class ContextItemTableDefinition
    {
        /// <summary>
        /// The table column definitions.
        /// </summary>
        public IReadOnlyList<FieldName> Columns { get; }

        public ContextItemTableDefinition(IEnumerable<FieldName> columns)
        {
            // A null column list becomes an empty list, so Columns is never null. The columns are
            // copied, so later changes to the source are not seen.
            Columns = columns?.ToArray() ?? Array.Empty<FieldName>();
        }
    }
}
