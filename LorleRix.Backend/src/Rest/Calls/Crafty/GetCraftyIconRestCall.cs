/*
 * Builds icon requests to "apps/icon", with ETag support through IfNoneMatchEtag. The constructor
 * is private, so instances come only from the four static factories. Each factory sets the size
 * and one combination of AppId, IconId, Type and SubType. Any property a factory does not set
 * stays null.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls.Crafty
{
    [RestPath("apps/icon")]
    [QueryParameter("app", "{AppId}")]
    [QueryParameter("icon", "{IconId}")]
    [QueryParameter("type", "{Type}")]
    [QueryParameter("subtype", "{SubType}")]
    [QueryParameter("w", "{Width}")]
    [QueryParameter("h", "{Height}")]
    public class GetCraftyIconRestCall : XrmRestCall<StreamWithETag>, IETagRestCall
    {
        public string AppId { get; private set; }
        public string IconId { get; private set; }
        public string Type { get; private set; }
        public string SubType { get; private set; }
        public int Width { get; }
        public int Height { get; }

        public static GetCraftyIconRestCall CreateForAppIcon(string appId, int width, int height)
        {
            return new GetCraftyIconRestCall(width, height)
            {
                AppId = appId
            };
        }

        public static GetCraftyIconRestCall CreateForIconId(string appId, string iconId , int width, int height)
        {
            return new GetCraftyIconRestCall(width, height)
            {
                AppId = appId,
                IconId = iconId
            };
        }

        /// <summary>
        /// Only View and LinkWith add a suffix. For example, View with type name "X" sends Type
        /// "X-VIEW", and any other iconType sends the name unchanged. AppId and IconId stay null.
        /// </summary>
        public static GetCraftyIconRestCall CreateForObjectTypeIcon(ObjectTypeIconType iconType, ObjectTypeName objectTypeName, string subType, int width, int height)
        {
            var objectTypeNameWithSuffix = objectTypeName;
            switch (iconType)
            {
                case ObjectTypeIconType.View:
                    objectTypeNameWithSuffix = $"{objectTypeName}-VIEW";
                    break;
                case ObjectTypeIconType.LinkWith:
                    objectTypeNameWithSuffix = $"{objectTypeName}-LINKWITH";
                    break;
            }

            return new GetCraftyIconRestCall(width, height)
            {
                Type = objectTypeNameWithSuffix,
                SubType = subType
            };
        }

        /// <summary>
        /// Type is fixed to "filetype", and the file type is upper-cased with the invariant
        /// culture, so "pdf" becomes "PDF". A null fileType stays null.
        /// </summary>
        public static GetCraftyIconRestCall CreateForFileTypeIcon(string fileType, int width, int height)
        {
            return new GetCraftyIconRestCall(width, height)
            {
                Type = "filetype",
                SubType = fileType?.ToUpperInvariant()
            };
        }

        /// <summary>
        /// Width and Height are the only values every factory must supply, which is why they are
        /// get-only and set here.
        /// </summary>
        private GetCraftyIconRestCall(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Carries an ETag for the IETagRestCall contract. None of the factories set it, so callers
        /// assign it after creation.
        /// </summary>
        public string IfNoneMatchEtag { get; set; }
    }
}
