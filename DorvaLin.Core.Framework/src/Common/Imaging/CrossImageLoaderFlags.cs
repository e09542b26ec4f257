/*
 * Bit flags that tune image loading and can be combined; for example LoadDelayed |
 * ContinueWithNextSourceAfterLoading equals 3, and None is 0.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Imaging
{
    [Flags]
    public enum CrossImageLoaderFlags
    {
        None = 0,

        LoadDelayed = 1 << 0,
        ContinueWithNextSourceAfterLoading = 1 << 1,
        StopBeforeLoadingIfAPreviousSourceIsLoaded = 1 << 2
    }
}
