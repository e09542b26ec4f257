/*
 * Page that yields a typed result through an awaitable GetResultAsync.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Pages
{
    public interface ICrossPage<T> : ICrossPage
    {
        Task<T> GetResultAsync();
    }
}
