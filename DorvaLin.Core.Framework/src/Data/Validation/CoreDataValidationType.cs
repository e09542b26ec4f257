/*
 * Bit flags for validation kinds: Script is 1, Metadata is 2, and All is 3, with both bits set.
 */
using System;

namespace DorvaLin.Core.Framework.Data.Validation
{
    [Flags]
    public enum CoreDataValidationType
    {
        Script = 1 << 0,
        Metadata = 1 << 1,
        All = Script | Metadata
    }
}
