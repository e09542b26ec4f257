/*
 * Async callback that loads a TResult from a platform file, with optional decode options.
 */
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.Framework.Common.Imaging
{
    public delegate Task<TResult> CrossBitmapFileLoader<TResult>(ICrossPlatformFile file, CrossBitmapDecodeOptions decodeOptions = default);
}
