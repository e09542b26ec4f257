/*
 * Supplies possible salutation values for a country code, optionally with a preferred value.
 */
using System.Threading.Tasks;
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Service.Suggestion
{
    public interface ISalutationPossibleValuesProvider
    {
        Task<SalutationPossibleValues> GetPossibleValues(string countryCode, string preferredValue = null);
    }
}
