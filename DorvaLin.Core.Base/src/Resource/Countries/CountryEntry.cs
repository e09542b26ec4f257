/*
 * Holds a country's ISO code and display name as a read-only value that is identified by its ISO
 * code alone.
 */
namespace DorvaLin.Core.Base.Resource.Countries
{
    public struct CountryEntry : System.IEquatable<CountryEntry>
    {
        public string IsoCode { get; }
        public string Name { get; }

        public CountryEntry(string isoCode, string name)
        {
            IsoCode = isoCode;
            Name = name;
        }

        /// <summary>
        /// Name is ignored, so ("DE", "Germany") equals ("DE", "Deutschland"). Two entries whose
        /// IsoCode is null also compare equal.
        /// </summary>
        public bool Equals(CountryEntry other)
        {
            return IsoCode == other.IsoCode;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj is CountryEntry)
            {
                CountryEntry entry = (CountryEntry)obj;
                return Equals(entry);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Hashes IsoCode only, to stay consistent with Equals. A null code, as in
            // default(CountryEntry), gives 0.
            return IsoCode?.GetHashCode() ?? 0;
        }
    }
}
