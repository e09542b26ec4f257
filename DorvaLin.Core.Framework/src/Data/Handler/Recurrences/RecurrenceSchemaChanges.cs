/*
 * Bit flags, so Pattern | Range gives 0b0011, meaning both changed.
 */
using System;

namespace DorvaLin.Core.Framework.Data.Handler.Recurrences {
    [Flags]
    public enum RecurrenceSchemaChanges {
        None = 0b0000,
        Pattern = 0b0001,
        Range = 0b0010
    }
}
