using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.SmartSearch
{
    /// <summary>
    /// The possibility of filtering the Smart Search via a type parameter of the form objecttypefilter:objecttype
    /// </summary>
    public interface ISmartSearchTypeParameterResolver
    {
        /// <summary>
        /// Returns false when the parameter does not name a known object type.
        /// </summary>
        bool TryResolveTypeParameter(string parameter, out ObjectTypeName objectTypeName);
    }
}
