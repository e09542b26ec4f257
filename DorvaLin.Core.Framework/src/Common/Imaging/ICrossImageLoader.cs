/*
 * Untyped image loading that yields a raw stream, a decoded ICrossBitmap, or a custom result built
 * by caller-supplied file and resource loader delegates. CustomDisplayImageAsync also passes the
 * loaded result to an async display callback and can be cancelled.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Imaging
{
    public interface ICrossImageLoader
    {
        Task<Stream> GetImageStreamAsync(ICrossImage image);

        Task<ICrossBitmap> GetImageBitmapAsync(ICrossImage image, CrossBitmapDecodeOptions decodeOptions = default);

        /// <summary>
        /// Takes one loader per source kind, file and resource, matching the file and resource
        /// image source interfaces; the class constraint on TResult lets null stand for no result.
        /// </summary>
        Task<TResult> CustomGetImageAsync<TResult>(ICrossImage image, CrossBitmapFileLoader<TResult> fileLoader, CrossBitmapResourceLoader<TResult> resourceLoader, CrossBitmapDecodeOptions decodeOptions = default) where TResult : class;

        Task CustomDisplayImageAsync<TResult>(ICrossImage image, CrossBitmapFileLoader<TResult> fileLoader, CrossBitmapResourceLoader<TResult> resourceLoader, Func<TResult, Task> displayCallback, CrossBitmapDecodeOptions decodeOptions = default, CancellationToken cancellationToken = default) where TResult : class;
    }
}
