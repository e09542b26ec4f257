using System;

namespace DorvaLin.Core.Storage.Common.Sync
{
    /// <summary>
    /// Represents the scope that the synchronization will synchronize. These can be combined using the logical OR operator 
    /// </summary>
    [Flags]
    public enum SyncScope
    {
        /// <summary>
        /// Full is 1 | 2 | 4 = 7, which selects every scope. A new scope must use the next bit and
        /// be added to Full.
        /// </summary>
        Full = DataObjects | PendingFiles | ProductImages,
        DataObjects = 1 << 0,
        PendingFiles = 1 << 1,
        ProductImages = 1 << 2,
    }
}
