/*
 * Opens the image resource at a given path as a stream, asynchronously.
 */
using System.IO;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Resource
{
    public interface IResourceImageFactory
    {
        Task<Stream> GetImageStream(string imagePath);
    }
}
