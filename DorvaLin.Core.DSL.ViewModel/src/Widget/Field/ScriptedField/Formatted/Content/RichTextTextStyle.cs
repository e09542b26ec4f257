/*
 * Flags enum for rich text styles; values combine bitwise, e.g. Bold | Italic = 3.
 */
#pragma warning disable CS1591

using System;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField.Formatted.Content
{
    [Flags]
    public enum RichTextTextStyle
    {
        Plain = 0,
        Bold = 1 << 0,
        Italic = 1 << 1,
        Monospace = 1 << 2
    }
}
