using System;
using System.Threading.Tasks;
using System.IO;
using System.IO.Compression;

namespace DorvaLin.Core.Storage.Files.WebApp
{
    /// <summary>
    /// A zip archive which will be extracted and served over Http after it is installed to the local
    /// file system. 
    /// </summary>
    public interface IWebAppPackage : IDisposable
    {
        /// <summary>
        /// Returns a hash of the contents of this package. When it didn't change from a previous extraction,
        /// the package doesn't need to be extracted to the local filesystem.
        /// </summary>
        Task<string> GetHashAsync();
        /// <summary>
        /// Lists the package's files; GetStreamAsync returns the raw archive stream.
        /// </summary>
        Task<string[]> GetFilesAsync();
        /// <summary>
        /// The package is disposable, so dispose it when done with the stream.
        /// </summary>
        Task<Stream> GetStreamAsync();
    }
}
