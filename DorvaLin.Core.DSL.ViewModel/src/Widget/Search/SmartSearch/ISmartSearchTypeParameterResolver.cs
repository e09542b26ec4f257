/*
 * Try-pattern resolver that maps a smart-search type parameter string to an object type name.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch
{
    public interface ISmartSearchTypeParameterResolver
    {
        bool TryResolveTypeParameter(string parameter, out ObjectTypeName objectTypeName);
    }
}
