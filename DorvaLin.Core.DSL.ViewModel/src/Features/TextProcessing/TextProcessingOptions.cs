/*
 * Bit flags; a new option takes the next bit, 1 << 1 = 2.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Features.TextProcessing
{
    [Flags]
    public enum TextProcessingOptions
    {
        None = 0,
        InsertTimestamp = 1 << 0,
    }
}
