/*
 * Carries the field names a caller requires and an optional page size for enumerating core data
 * objects.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Enumeration
{
    public class CoreDataObjectEnumerationOptions
    {
        public IReadOnlyCollection<FieldName> RequiredFieldNames { get; set; }

        public int? PageSize { get; set; }
    }
}
