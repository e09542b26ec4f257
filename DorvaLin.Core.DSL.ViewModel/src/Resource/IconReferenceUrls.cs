using System;
using System.Text.RegularExpressions;

namespace DorvaLin.Core.DSL.ViewModel.Resource
{
    /// <summary>
    /// Contains the helper methods to create and resolve icon references urls.
    /// </summary>
    public static class IconReferenceUrls
    {
        /// <summary>
        /// All icon reference addresses share this prefix and the "objecttype" group; TryParse
        /// rejects any other group.
        /// </summary>
        private const string PREFIX = "app://APP/";

        private const string GROUP_OBJECTTYPE = "objecttype";

        private const string TYPE_FILETYPE = "filetype";

        public const string TYPE_VIEW_SUFFIX = "_LIST";

        /// <summary>
        /// The regex for identifying a icon reference including the prefix.
        /// </summary>
        private static readonly Regex UrlRegex =
            new Regex(
                @"^app:\/\/APP\/(?'group'[^\/]+)\/(?'params'[^?]+)(?:\\?.+)*$",
                RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        /// <summary>
        /// Creates the URL of an icon reference.
        /// </summary>
        /// <param name="objectTypeName">Name of the object type.</param>
        /// <param name="subType">Type of the sub.</param>
        /// <returns>The url of an icon reference.</returns>
        public static string GenerateObjectTypeIconUrl(LorleRix.DomainEntity.ObjectTypeName objectTypeName, string subType = null)
        {
            return GenerateIconUrl(GROUP_OBJECTTYPE, objectTypeName, subType);
        }

        /// <summary>
        /// Creates the URL of an icon reference.
        /// </summary>
        /// <param name="fileExtension">The file extension.</param>
        /// <returns>The url of an icon reference.</returns>
        public static string GenerateFileTypeIconUrl(string fileExtension)
        {
            return GenerateIconUrl(GROUP_OBJECTTYPE, TYPE_FILETYPE, fileExtension);
        }

        /// <summary>
        /// Creates the URL of an icon reference.
        /// </summary>
        /// <param name="objectTypeName">Name of the object type.</param>
        /// <param name="viewKind">The view kind.</param>
        /// <returns>The url of an icon reference.</returns>
        public static string GenerateViewIconUrl(LorleRix.DomainEntity.ObjectTypeName objectTypeName, string viewKind = null)
        {
            var objectTypeNameForViewIcon = string.Format("{0}{1}", objectTypeName, TYPE_VIEW_SUFFIX);
            return GenerateIconUrl(GROUP_OBJECTTYPE, objectTypeNameForViewIcon, viewKind);
        }

        /// <summary>
        /// Tries parsing the icon reference URL and exports the result.
        /// </summary>
        /// <param name="iconReferenceUrl">The icon reference URL.</param>
        /// <param name="type">The type of the icon reference.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns><c>true</c> if the icon reference url was ok and could be resolved, otherwise <c>false</c></returns>
        public static bool TryParse(string iconReferenceUrl, out IconReferenceType type, out string[] parameters)
        {
            parameters = null;
            type = IconReferenceType.Unknown;
            if (string.IsNullOrEmpty(iconReferenceUrl))
            {
                return false;
            }

            var match = UrlRegex.Match(iconReferenceUrl);
            if (!match.Success)
            {
                return false;
            }

            if (!string.Equals(match.Groups["group"].Value, GROUP_OBJECTTYPE, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            parameters = match.Groups["params"].Value.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            parameters = ResolveIconReferenceType(parameters, out type);
            return parameters.Length != 0;
        }

        /// <summary>
        /// Resolves the type of the icon reference.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="type">The type.</param>
        private static string[] ResolveIconReferenceType(string[] parameters, out IconReferenceType type)
        {
            if (parameters.Length < 1)
            {
                type = IconReferenceType.Unknown;
                return parameters;
            }

            // Needs a second segment; a bare "filetype" falls through and is read as an object
            // type named "filetype".
            if (parameters.Length >= 2 && string.Equals(parameters[0], TYPE_FILETYPE, StringComparison.OrdinalIgnoreCase))
            {
                type = IconReferenceType.FileType;
                return new[] { parameters[1] };
            }

            if (parameters[0].EndsWith(TYPE_VIEW_SUFFIX, StringComparison.OrdinalIgnoreCase))
            {
                type = IconReferenceType.View;
                // Strips the suffix in place, so "ADDRESS_LIST" becomes "ADDRESS" for the lookup.
                parameters[0] = parameters[0].Substring(0, parameters[0].Length - TYPE_VIEW_SUFFIX.Length);
                return parameters;
            }

            type = IconReferenceType.ObjectType;
            return parameters;
        }

        /// <summary>
        /// Generates the URL of an icon reference.
        /// </summary>
        /// <param name="group">The icon reference group.</param>
        /// <param name="param1">The first parameter.</param>
        /// <param name="param2">The second parameter.</param>
        /// <returns>The url of an icon reference.</returns>
        private static string GenerateIconUrl(string group, string param1, string param2 = null)
        {
            // Without a second parameter no trailing slash is written, keeping one-segment and
            // two-segment addresses distinct.
            if (string.IsNullOrEmpty(param2))
            {
                return PREFIX + group + "/" + param1;
            }

            return PREFIX + group + "/" + param1 + "/" + param2;
        }
    }
}
