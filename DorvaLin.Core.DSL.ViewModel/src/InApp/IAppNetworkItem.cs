/*
 * Declares an app network item with its type, title, icon, color, parent group and reference, and
 * asynchronous creation of a navigation request from a source form.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.InApp
{
    public interface IAppNetworkItem
    {
        AppNetworkItemType Type { get; }

        string Title { get; }

        ICrossImage Icon { get; }

        Color Color { get; }

        IGroupAppNetworkItem ParentGroup { get; }

        AppNetworkItemReference Reference { get; }

        Task<NavigationRequest> CreateNavigationRequestAsync(IFormViewModel sourceForm);
    }
}
