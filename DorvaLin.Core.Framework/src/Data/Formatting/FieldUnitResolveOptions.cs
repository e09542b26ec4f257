/*
 * Unit resolution flags; IncludeMetadata equals zero, the no-flags value.
 */
using System;

namespace DorvaLin.Core.Framework.Data.Formatting
{
    [Flags]
    internal enum FieldUnitResolveOptions
    {
        IncludeMetadata = 0,
        IncludeCurrency = 1,
        IncludeForeignFields = 1 << 1
    }
}
