/*
 * Declares asynchronous retrieval of an HTML editor folder.
 */
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.HtmlEditor
{
    public interface ICustomHtmlEditorProvider
    {
        Task<ICrossPlatformFolder> GetHtmlEditorFolderAsync();
    }
}
