/*
 * Public image source with a three-state Valid flag (true, false or null). Two internal variants
 * extend it: one named by a resource name and one that fetches an ICrossPlatformFile
 * asynchronously.
 */
using VelreRa.Storage;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Imaging.Source
{
    public interface ICrossImageSource
    {
        bool? Valid { get; }
    }

    internal interface ICrossImageResourceSource : ICrossImageSource
    {
        string ResourceName { get; }
    }

    internal interface ICrossImageFileSource : ICrossImageSource
    {
        Task<ICrossPlatformFile> GetFileAsync();
    }
}
