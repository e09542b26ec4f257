/*
 * Declares an awaitable callback that receives the link-search form selection.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
    public delegate Task LinkSearchFormCallback(LinkSearchFormSelection selection);
}
