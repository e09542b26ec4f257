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
        Strikethrough = 0x04,

        /// <summary>
        /// The text may draw beyond its frame (the NGraphics canvas of part 015 and the table header use it).
        /// </summary>
        NoClip = 0x08
    };
}
