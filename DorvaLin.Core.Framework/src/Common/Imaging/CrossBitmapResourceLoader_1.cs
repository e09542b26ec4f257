/*
 * Async callback that loads a TResult from a named resource, with optional decode options.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Imaging
{
    public delegate Task<TResult> CrossBitmapResourceLoader<TResult>(string resourceName, CrossBitmapDecodeOptions decodeOptions = default);
}
