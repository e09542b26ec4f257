/*
 * Represents user tags that carry only a title: source, category and description are empty, and
 * there is no URL and no icon. The factories differ only in whether IsSmartTag is set.
 */
namespace DorvaLin.Core.Framework.Data.Tagging
{
    /// <summary>
    /// Specialized implementation of <see cref="ICoreTag"/> representing user <see cref="ICoreTag"/> or smart user tags.
    /// </summary>
    internal class CoreUserTag : CoreTag, ICoreUserTag
    {
        public static ICoreUserTag CreateAttached(string title)
        {
            return new CoreUserTag(false, title);
        }

        public static ICoreUserTag CreateSmart(string title)
        {
            return new CoreUserTag(true, title);
        }

        /// <summary>
        /// Returns null for any backend tag whose type does not map to User, including unknown
        /// types. Otherwise the tag's Value becomes the title.
        /// </summary>
        public static ICoreUserTag CreateSmart(LorleRix.DomainEntity.Tagging.SmartTag smartTag)
        {
            var type = GetCoreTagType(smartTag.Type);
            if (type != CoreTagType.User)
            {
                return null;
            }
            return new CoreUserTag(true, smartTag.Value);
        }

        private CoreUserTag(bool isSmartTag,
            string title) : base(CoreTagType.User,
            isSmartTag,
            title,
            string.Empty,
            string.Empty,
            string.Empty,
            null,
            null)
        {
        }
    }
}
