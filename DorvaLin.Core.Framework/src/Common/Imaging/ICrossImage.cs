using System;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Common.Imaging
{
    /// <summary>
    /// Image described by an ordered list of items, a validity flag and a settable optional delay.
    /// </summary>
    public interface ICrossImage
    {
        IReadOnlyList<CrossImageItem> Items { get; }

        bool Valid { get; }

        TimeSpan? Delay { get; set; }
    }
}
