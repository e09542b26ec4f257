/*
 * Converts backend smart tags into immutable tag objects and back. CreateSmart maps the backend
 * type and returns null for types it cannot map, parses the URL leniently, and attaches an icon to
 * non-user tags only. The protected constructor turns null strings into empty ones, so Equals and
 * GetHashCode can work on the text fields without null checks. AsBackendTag reverses the type
 * mapping, and equality and hashing both use the same seven fields, leaving out Icon.
 */
using DorvaLin.Core.Framework.Common.Resources;
using LorleRix.DomainEntity.Tagging;
using Icon = DorvaLin.Core.Base.Resource.Icons.CrossIcon;

namespace DorvaLin.Core.Framework.Data.Tagging
{
    /// <summary>
    /// Implementation of <see cref="ICoreSmartTag"/> assigned to a specific <see cref="ICoreObject"/>.
    /// </summary>
    internal class CoreTag : ICoreSmartTag
    {
        /// <summary>
        /// Creates a <see cref="ICoreSmartTag"/> from a smart tag.
        /// </summary>
        public static ICoreSmartTag CreateSmart(SmartTag smartTag)
        {
            // GetCoreTagType maps only Aia, ThirdParty and User; any other backend type, such as
            // Unknown, comes back as null.
            var type = GetCoreTagType(smartTag.Type);
            if (type == null)
            {
                // Returning null instead of throwing lets callers drop unsupported tags;
                // SearchTagsAsync filters these out with NotNull.
                return null;
            }

            // RelativeOrAbsolute accepts both absolute and relative URLs. A string that does not
            // parse leaves Url null instead of failing the whole tag.
            if (!System.Uri.TryCreate(smartTag.Url, System.UriKind.RelativeOrAbsolute, out System.Uri url))
            {
                url = null;
            }

            // User tags never get an icon, even when the backend sends an IconId. A null or empty
            // IconId also gives no icon.
            CrossTagIcon icon = string.IsNullOrEmpty(smartTag.IconId) || type == CoreTagType.User ? null : new CrossTagIcon(smartTag.IconId);
            // type was checked for null above, so .Value cannot throw here. The backend Value
            // becomes Title, and every tag built by this method has IsSmartTag set to true.
            return new CoreTag(type.Value,
                true,
                smartTag.Value,
                smartTag.Source,
                smartTag.Category,
                smartTag.Description,
                url,
                icon);
        }


        //#### Implementation
        /// <inheritdoc />
        public CoreTagType Type { get; }

        /// <inheritdoc />
        public bool IsSmartTag { get; }

        /// <inheritdoc />
        public string Title { get; }

        /// <inheritdoc />
        public string Source { get; }

        /// <inheritdoc />
        public string Category { get; }

        /// <inheritdoc />
        public string Description { get; }

        /// <inheritdoc />
        public System.Uri Url { get; }

        /// <inheritdoc />
        public Icon Icon { get; }


        /// <summary>
        /// The constructor is protected so that CoreUserTag can reuse it with fixed values for the
        /// fields it does not use.
        /// </summary>
        protected CoreTag(CoreTagType type,
            bool isSmartTag,
            string title,
            string source,
            string category,
            string description,
            System.Uri url,
            Icon icon)
        {
            Type = type;
            IsSmartTag = isSmartTag;
            // Normalizing null to empty means a tag built with null text equals one built with
            // empty text, and GetHashCode can call GetHashCode on these strings directly.
            Title = title ?? string.Empty;
            Source = source ?? string.Empty;
            Category = category ?? string.Empty;
            Description = description ?? string.Empty;
            Url = url;
            Icon = icon;
        }

        /// <summary>
        /// Creates an instance <see cref="SmartTag"/> as needed by the business logic. Only to be used internally.
        /// </summary>
        public SmartTag AsBackendTag()
        {
            // This is the reverse of GetCoreTagType. Any value other than the three known types is
            // sent back as Unknown.
            SmartTagType GetSmartTagType()
            {
                switch (Type)
                {
                    case CoreTagType.User:
                        return SmartTagType.User;
                    case CoreTagType.Aia:
                        return SmartTagType.Aia;
                    case CoreTagType.ThirdParty:
                        return SmartTagType.ThirdParty;
                    default:
                        return SmartTagType.Unknown;
                }
            }

            // The backend tag is built only from the type, the texts and the URL's OriginalString.
            // Icon and IsSmartTag are not passed on.
            return new SmartTag(GetSmartTagType(),
                Title,
                Source,
                Category,
                Description,
                Url?.OriginalString);
        }

        /// <inheritdoc />
        public bool Equals(ICoreTag other) =>
            other != null
            && Type == other.Type
            && IsSmartTag == other.IsSmartTag
            && Title == other.Title
            && Source == other.Source
            && Description == other.Description
            && Category == other.Category
            && Equals(Url, other.Url);

        /// <inheritdoc />
        public override bool Equals(object obj) => obj is ICoreTag tag && Equals(tag);

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-xor steps wrap around on overflow instead of
            // throwing in a checked build.
            unchecked
            {
                // The fields are combined in a fixed order with the multiplier 397, and they are
                // the same fields that Equals compares. Tags that differ only in Icon are
                // therefore equal and hash the same.
                var hashCode = (int) Type;
                hashCode = (hashCode * 397) ^ IsSmartTag.GetHashCode();
                hashCode = (hashCode * 397) ^ Title.GetHashCode();
                hashCode = (hashCode * 397) ^ Source.GetHashCode();
                hashCode = (hashCode * 397) ^ Category.GetHashCode();
                hashCode = (hashCode * 397) ^ Description.GetHashCode();
                // Url is the only field that can be null here, so a missing URL adds 0.
                hashCode = (hashCode * 397) ^ (Url?.GetHashCode() ?? 0);
                return hashCode;
            }
        }


        /// <summary>
        /// This is protected static so that CoreUserTag.CreateSmart can apply the same type
        /// mapping.
        /// </summary>
        protected static CoreTagType? GetCoreTagType(SmartTagType type)
        {
            switch (type)
            {
                case SmartTagType.Aia:
                    return CoreTagType.Aia;
                case SmartTagType.ThirdParty:
                    return CoreTagType.ThirdParty;
                case SmartTagType.User:
                    return CoreTagType.User;
                default:
                    return null;
            }
        }
    }
}
