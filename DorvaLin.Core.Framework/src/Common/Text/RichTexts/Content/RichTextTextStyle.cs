/*
 * Combinable text styles; for example Bold | Italic is 3, and Plain is 0.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Text.RichTexts.Content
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
