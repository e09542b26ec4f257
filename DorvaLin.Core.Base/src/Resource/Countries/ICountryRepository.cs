/*
 * Lists country entries and converts in both directions between ISO codes and country names, each
 * lookup returning a bool with the result in an out value.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Base.Resource.Countries
{
    public interface ICountryRepository
    {
        IEnumerable<CountryEntry> Countries { get; }

        bool TryGetCountryNameFromIsoCode(string isoCode, out string countryName);

        bool TryGetIsoCodeFromCountryName(string countryName, out string isoCode);
    }
}
