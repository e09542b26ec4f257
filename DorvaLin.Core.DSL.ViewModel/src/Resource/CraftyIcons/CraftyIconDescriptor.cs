/*
 * Pairs a CrossCraftyIcon with a resource name, compared by value.
 */
using DorvaLin.Core.DSL.Model.Resources;

namespace DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons
{
    public record struct CraftyIconDescriptor(
        CrossCraftyIcon RemoteIcon,
        string ResourceName)
    { }
}
