/*
 * Describes which parts of a business card to include, as a value record with three shared
 * presets. Booleans switch single fields on or off, and each array lists the address, email,
 * phone, fax or URL types to keep. Equals and GetHashCode are overridden so two option sets
 * compare by the contents of their arrays rather than by array references.
 */
using System.Collections.Generic;
using System.Linq;
using static DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.BusinessCard;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard;

public sealed record BusinessCardCreationOptions
{
    /// <summary>
    /// Includes every flag and every listed type of each kind; fax types use the phone type enum.
    /// </summary>
    public static BusinessCardCreationOptions Complete { get; } = new()
    {
        IncludeCompanyName = true,
        IncludeDepartment = true,
        IncludeTitle = true,
        IncludeImage = true,
        IncludeBirthday = true,

        IncludedAddressTypes = new[] { BusinessCardAddressType.Home, BusinessCardAddressType.Work },
        IncludedEmailTypes = new[] { BusinessCardEmailType.Default, BusinessCardEmailType.Home, BusinessCardEmailType.Work },
        IncludedPhoneTypes = new[] { BusinessCardPhoneType.Home, BusinessCardPhoneType.Mobile, BusinessCardPhoneType.Work },
        IncludedFaxTypes = new[] { BusinessCardPhoneType.Home, BusinessCardPhoneType.Mobile, BusinessCardPhoneType.Work },
        IncludedUrlTypes = new[] { BusinessCardUrlType.Home, BusinessCardUrlType.Work },
    };

    /// <summary>
    /// Keeps company, department and title, but limits all contact kinds to their work entries and
    /// leaves out the image and birthday.
    /// </summary>
    public static BusinessCardCreationOptions NoPrivateInformation { get; } = new()
    {
        IncludeCompanyName = true,
        IncludeDepartment = true,
        IncludeTitle = true,
        IncludeImage = false,
        IncludeBirthday = false,

        IncludedAddressTypes = new[] { BusinessCardAddressType.Work },
        IncludedEmailTypes = new[] { BusinessCardEmailType.Work },
        IncludedPhoneTypes = new[] { BusinessCardPhoneType.Work },
        IncludedFaxTypes = new[] { BusinessCardPhoneType.Work },
        IncludedUrlTypes = new[] { BusinessCardUrlType.Work },
    };

    /// <summary>
    /// The with expression copies members shallowly, so Default shares Complete's array instances
    /// and differs only in dropping the image.
    /// </summary>
    public static BusinessCardCreationOptions Default { get; } = Complete with
    {
        IncludeImage = false
    };

    public bool IncludeCompanyName { get; init; }
    public bool IncludeDepartment { get; init; }
    public bool IncludeTitle { get; init; }
    public bool IncludeImage { get; init; }
    public bool IncludeBirthday { get; init; }

    /// <summary>
    /// An empty array selects no entries of that kind, so a bare new() includes nothing.
    /// </summary>
    public BusinessCardAddressType[] IncludedAddressTypes { get; init; } = [];
    public BusinessCardEmailType[] IncludedEmailTypes { get; init; } = [];
    public BusinessCardPhoneType[] IncludedPhoneTypes { get; init; } = [];
    public BusinessCardPhoneType[] IncludedFaxTypes { get; init; } = [];
    public BusinessCardUrlType[] IncludedUrlTypes { get; init; } = [];

    /// <summary>
    /// Replaces the record's generated member-by-member comparison, which would only compare array
    /// references.
    /// </summary>
    public bool Equals(BusinessCardCreationOptions? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // SequenceEqual is order-sensitive, so options listing Home then Work are not equal to
        // options listing Work then Home.
        return IncludeCompanyName == other.IncludeCompanyName
               && IncludeDepartment == other.IncludeDepartment
               && IncludeTitle == other.IncludeTitle
               && IncludeImage == other.IncludeImage
               && IncludeBirthday == other.IncludeBirthday
               && IncludedAddressTypes.SequenceEqual(other.IncludedAddressTypes)
               && IncludedEmailTypes.SequenceEqual(other.IncludedEmailTypes)
               && IncludedPhoneTypes.SequenceEqual(other.IncludedPhoneTypes)
               && IncludedFaxTypes.SequenceEqual(other.IncludedFaxTypes)
               && IncludedUrlTypes.SequenceEqual(other.IncludedUrlTypes);
    }

    /// <summary>
    /// Hashes only a subset of the fields compared in Equals; equal instances still share those
    /// values, so equal options always get equal hashes.
    /// </summary>
    public override int GetHashCode()
    {
        // Multiplying by 397 can overflow int, and unchecked lets it wrap instead of throwing in a
        // checked build.
        unchecked
        {
            var hashCode = IncludeImage.GetHashCode();
            hashCode = (hashCode * 397) ^ IncludeBirthday.GetHashCode();
            hashCode = (hashCode * 397) ^ (IncludedAddressTypes != null! ? GetSequenceHashCode(IncludedAddressTypes) : 0);
            hashCode = (hashCode * 397) ^ (IncludedEmailTypes != null! ? GetSequenceHashCode(IncludedEmailTypes) : 0);
            hashCode = (hashCode * 397) ^ (IncludedPhoneTypes != null! ? GetSequenceHashCode(IncludedPhoneTypes) : 0);
            hashCode = (hashCode * 397) ^ (IncludedFaxTypes != null! ? GetSequenceHashCode(IncludedFaxTypes) : 0);
            hashCode = (hashCode * 397) ^ (IncludedUrlTypes != null! ? GetSequenceHashCode(IncludedUrlTypes) : 0);
            return hashCode;
        }
    }

    /// <summary>
    /// Folds each element's hash into the running value in order, so an empty array yields 0, a
    /// single item yields its own hash, and two items a, b yield hash(a) * 397 XOR hash(b).
    /// </summary>
    private static int GetSequenceHashCode<T>(T[] items)
    {
        unchecked
        {
            var hashCode = 0;
            foreach (var item in items)
            {
                hashCode = (hashCode * 397) ^ EqualityComparer<T>.Default.GetHashCode(item);
            }

            return hashCode;
        }
    }
}
