/*
 * Asynchronous loader signature that turns a stream and decode options into a TResult.
 */
using System.IO;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Imaging {
    public delegate Task<TResult> CrossBitmapStreamLoader<TResult>(Stream stream, CrossBitmapDecodeOptions decodeOptions = default);
}
