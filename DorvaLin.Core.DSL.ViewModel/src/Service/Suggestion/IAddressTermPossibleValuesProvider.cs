/*
 * Asynchronously fetches the possible address term values for a country code.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Service.Suggestion
{
    public interface IAddressTermPossibleValuesProvider
    {
        Task<AddressTermSettingsPossibleValuesHolder> GetPossibleValues(string countryCode);
    }
}
