/*
 * Maps each crafty icon type to the resolver that handles icons of that type.
 */
using DorvaLin.Core.DSL.Model.Resources;

namespace DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons
{
    public interface ICraftyIconResolvers
    {
        ICraftyIconResolver GetIconResolver(CrossCraftyIconType iconType);
    }
}
