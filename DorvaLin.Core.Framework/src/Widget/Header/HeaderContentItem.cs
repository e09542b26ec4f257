/*
 * Header content flags. Title equals zero, so a HasFlag(Title) test is true for every value.
 */
using System;

namespace DorvaLin.Core.Framework.Widget.Header {
    [Flags]
    public enum HeaderContentItem {
        Title = 0,
        OverflowItems = 1
    }
}
