using System;

namespace DorvaLin.Core.Framework.Common.Drawing
{
    /// <summary>
    /// Flags combine bitwise, for example WordWrap | Strikethrough gives 0x05.
    /// </summary>
    [Flags]
    public enum CrossTextOptions
    {
        None = 0x00,

        WordWrap = 0x01,
        Ellipsize = 0x02,
        Strikethrough = 0x04
    };
}
