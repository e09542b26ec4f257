/*
 * Declares a default root in-app reference and a default in-app reference per group.
 */
using DorvaLin.Core.DSL.Model.InApp.Network;

namespace DorvaLin.Core.DSL.ViewModel.InApp
{
    public interface ISpecialInAppReferenceProvider
    {
        SpecialInAppReference DefaultRootInApp { get; }

        SpecialInAppReference GetDefaultInAppForGroup(IGroupAppNetworkItem group);
    }
}
