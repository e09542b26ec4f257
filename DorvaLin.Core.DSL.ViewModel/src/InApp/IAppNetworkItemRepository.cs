/*
 * Declares a root group and Try lookups of items, in-apps and groups; read each out value only
 * when its lookup returns true.
 */
namespace DorvaLin.Core.DSL.ViewModel.InApp
{
    public interface IAppNetworkItemRepository
    {
        IGroupAppNetworkItem RootGroup { get; }

        bool TryGetItem(string itemId, out IAppNetworkItem item);

        bool TryGetItem(AppNetworkItemReference reference, out IAppNetworkItem item);

        bool TryGetInApp(string inAppId, out IAppNetworkItem inAppItem);

        bool TryGetGroup(string groupId, out IGroupAppNetworkItem groupItem);
    }
}
