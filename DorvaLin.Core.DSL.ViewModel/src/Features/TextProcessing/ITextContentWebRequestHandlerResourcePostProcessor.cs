/*
 * Declares an awaitable step that takes a source file and a target file.
 */
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.TextProcessing
{
    public delegate Task TextContentWebRequestHandlerResourcePostProcessor(ICrossPlatformFile sourceFile, ICrossPlatformFile targetFile);
}
