/*
 * Wraps a 32-digit hexadecimal identifier whose input is normalized on construction: a leading
 * "0x" is stripped, whitespace is trimmed, letters are upper-cased, and the result is validated,
 * so different spellings of one value compare equal. Instances convert implicitly to and from
 * strings and compare by their normalized text. Parse and TryParse build instances without
 * throwing, returning null on bad input.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using LorleRix.DomainEntity.EntityConverter;

namespace LorleRix.DomainEntity
{
    [JsonConverter(typeof(GuidConverter))]
    public class GUID : System.IEquatable<GUID>, System.IEquatable<string>
    {
        private const string HEX_PREFIX = "0x";

        /// <summary>
        /// Goes through the implicit string conversion, so it is normalized like any other value.
        /// </summary>
        public static readonly GUID Null = "00000000000000000000000000000000";

        private readonly string _guid;

        public GUID(string guid)
        {
            // Throws ArgumentNullException on null or empty input, and InvalidOperationException
            // when the normalized text is not 32 hex digits.
            _guid = Normalize(guid);
        }

        public static GUID Generate()
        {
            // Format "N" gives 32 hex digits with no hyphens, which Normalize then upper-cases.
            return new GUID(System.Guid.NewGuid().ToString("N"));
        }

        public string AsHexadecimal => ToHexadecimal();

        private string ToHexadecimal()
        {
            return HEX_PREFIX + _guid;
        }

        public override string ToString()
        {
            return _guid;
        }

        private static string Normalize(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                throw new ArgumentNullException(nameof(guid));
            }

            // Only a prefix at the very start is removed, because this check runs before Trim.
            if (guid.StartsWith(HEX_PREFIX, StringComparison.OrdinalIgnoreCase))
            {
                guid = guid.Substring(2);
            }

            // Upper-casing lets IsHexChar accept only 'A' to 'F'; for example, "0xab" followed by
            // 30 zeros becomes "AB" followed by 30 zeros.
            guid = guid.Trim().ToUpperInvariant();

            if (!IsValid(guid))
            {
                throw new InvalidOperationException("Invalid GUID: " + guid);
            }

            return guid;
        }

        public static bool IsValid(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                return false;
            }

            if (guid.Cast<char>().Any(t => !IsHexChar(t)))
            {
                return false;
            }

            return guid.Length == 32;
        }

        private static bool IsHexChar(char c)
        {
            return (c >= '0' && c <= '9')
                || (c >= 'A' && c <= 'F');
        }

        public static implicit operator string(GUID guid)
        {
            if (guid == null) return null;
            return guid.ToString();
        }

        public static implicit operator GUID(string guid)
        {
            // Null or empty strings become null instead of throwing, but other invalid text still
            // throws in the constructor.
            return string.IsNullOrEmpty(guid) ? null : new GUID(guid);
        }

        public bool Equals(GUID other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;

            // An ordinal comparison is enough because both sides were normalized at construction.
            return string.Equals(_guid, other._guid);
        }

        /// <summary>
        /// The static object.Equals handles a null on either side before it calls the virtual
        /// Equals.
        /// </summary>
        public static bool operator ==(GUID left, GUID right) { return Equals(left, right); }
        public static bool operator !=(GUID left, GUID right) { return !Equals(left, right); }

        public bool Equals(string other)
        {
            // Parse normalizes the string first, so "0xab..." equals an instance holding "AB...".
            // An unparseable string gives null and compares unequal.
            var cOther = Parse(other);
            return Equals(cOther);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;

            if (obj is string) return Equals((string) obj);
            if (obj.GetType() != GetType()) return false;

            return Equals((GUID) obj);
        }

        public override int GetHashCode()
        {
            return _guid?.GetHashCode() ?? 0;
        }

        public static GUID Parse(string gguid)
        {
            try
            {
                // Any exception from the constructor is caught below, so invalid text yields null.
                return string.IsNullOrEmpty(gguid) ? null : new GUID(gguid);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool TryParse(string guidString, out GUID guid)
        {
            guid = Parse(guidString);
            return guid != null;
        }
    }
}
