/*
 * Builds app-specific icon URLs for data objects, object types and file types, and parses them
 * back into CrossIcon instances for a given object type definition. The Create methods return null
 * for an empty object type name or file type and join path segments with '/'. TryConvertUrlToIcon
 * matches the URL against IconUrlRegex, splits the path after the type segment into parameters and
 * hands them to the dataobject or objecttype handler. Each handler checks the named object type
 * against the definition before building an icon, and any mismatch or missing part yields false
 * with a null icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Resources;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Common.Resources
{
    public static class CrossIconUrls
    {
        // Common parts for all URLs
        private const string URL_PREFIX = "app://APP";
        private const string TYPE_DATAOBJECT = "dataobject";
        private const string TYPE_OBJECTTYPE = "objecttype";
        private const string PARAM_OBJECTTYPE_FILE = "filetype";
        
        private static readonly Regex IconUrlRegex = new Regex("^app:\\/\\/APP\\/(?'type'[^\\/]+)\\/(?'params'[^?]+)(?:\\?.+)?", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        // Expected apps URLs:
        // - "app://APP/dataobject/{objecttypename}/{gguid}" or with optional "/{subtype}"
        // - "app://APP/objecttype/{objecttypename}" or with optional "/{subtype}"
        // - "app://APP/objecttype/filetype/{filetype}"

        public static string CreateDataObjectIconUrl(ObjectTypeName objectTypeName, GUID gguid, string subType = null)
        {
            if (string.IsNullOrEmpty((string)objectTypeName))
            {
                return null;
            }

            // Without a GUID the object-type URL is built instead, keeping the same subType.
            if (gguid == (GUID)null)
            {
                return CreateObjectTypeIconUrl(objectTypeName, subType);
            }
                        
            if (string.IsNullOrEmpty(subType))
            {
                return CreateIconUrl(TYPE_DATAOBJECT, (string)objectTypeName, (string)gguid);
            }

            return CreateIconUrl(TYPE_DATAOBJECT, (string)objectTypeName, (string)gguid, subType);
        }
        
        public static string CreateObjectTypeIconUrl(ObjectTypeName objectTypeName, string subType = null)
        {
            if (string.IsNullOrEmpty((string)objectTypeName))
            {
                return null;
            }
            
            if (string.IsNullOrEmpty(subType))
            {
                return CreateIconUrl(TYPE_OBJECTTYPE, (string)objectTypeName);
            }

            return CreateIconUrl(TYPE_OBJECTTYPE, (string)objectTypeName, subType);
        }

        public static string CreateFileTypeIconUrl(string fileType)
        {
            if (string.IsNullOrEmpty(fileType))
            {
                return null;
            }

            // The file type is lowercased, so "PDF" and "pdf" produce the same URL.
            return CreateIconUrl(TYPE_OBJECTTYPE, PARAM_OBJECTTYPE_FILE, fileType.ToLowerInvariant());
        }

        /// <summary>
        /// Segments are joined unescaped; parsing splits on '/' and stops at '?', so a value
        /// containing either character does not come back as the same segment.
        /// </summary>
        private static string CreateIconUrl(string type, params string[] parameters)
        {
            // Do not use Uri-class here, for some reason it mangles URL-protocols in Android/iOS using it ..
            return $"{URL_PREFIX}/{type}/{string.Join("/", parameters)}";
        }

        internal static bool TryConvertUrlToIcon(IObjectTypeDefinition objectTypeDefinition, string url, out CrossIcon icon)
        {
            icon = null;

            string type;
            IReadOnlyList<string> parameters;

            // A null definition or empty URL fails before any parsing.
            if (objectTypeDefinition == null || 
                string.IsNullOrEmpty(url) || 
                !TryExtractParametersFromUrl(url, out type, out parameters))
            {
                return false;
            }

            // The type segment is compared ignoring case, matching the regex's IgnoreCase option.
            if (string.Equals(type, TYPE_DATAOBJECT, StringComparison.OrdinalIgnoreCase))
            {
                return TryCreateDataObjectIconFromParameters(objectTypeDefinition, parameters, out icon);
            }

            if (string.Equals(type, TYPE_OBJECTTYPE, StringComparison.OrdinalIgnoreCase))
            {
                return TryCreateObjectTypeIconFromParameters(objectTypeDefinition, parameters, out icon);
            }

            return false;
        }
        
        private static bool TryCreateDataObjectIconFromParameters(IObjectTypeDefinition objectTypeDefinition, IReadOnlyList<string> parameters, out CrossIcon icon)
        {
            icon = null;

            // Expecting forms:
            // - dataobject/{objecttypename}/{gguid}
            // - dataobject/{objecttypename}/{gguid}/{subtype}
            GUID gguid;
            // At least an object type name and a parsable GUID are required; fewer than two
            // segments or a bad GUID gives false.
            if (parameters.Count < 2 || 
                string.IsNullOrEmpty(parameters[0]) ||
                !GUID.TryParse(parameters[1], out gguid))
            {
                return false;
            }

            var objectTypeName = parameters[0];            
            // A URL naming a different object type than the definition is rejected, even with a
            // valid GUID.
            if (objectTypeDefinition.ObjectType.Name != (ObjectTypeName)objectTypeName)
            {
                return false;
            }

            // Only the third segment is used as subtype, and further segments are ignored; an
            // empty segment, as from a trailing slash, counts as no subtype.
            var subType = parameters.Count >= 3 ? parameters[2] : null;
            subType = !string.IsNullOrEmpty(subType) ? subType : null;
            
            icon = !string.IsNullOrEmpty(subType) ? 
                CrossDataObjectIcon.Create(objectTypeDefinition, gguid, subType) : 
                CrossDataObjectIcon.Create(objectTypeDefinition, gguid);

            // The Create calls can yield null, which turns into false here.
            return icon != null;
        }
        
        private static bool TryCreateObjectTypeIconFromParameters(IObjectTypeDefinition objectTypeDefinition, IReadOnlyList<string> parameters, out CrossIcon icon)
        {
            icon = null;

            // Expecting forms:
            // - objecttype/{objecttypename}
            // - objecttype/{objecttypename}/{subtype}
            // - objecttype/filetype/{filetype}
            if (parameters.Count < 1 || string.IsNullOrEmpty(parameters[0]))
            {
                return false;
            }

            // The "filetype" segment is checked first, ignoring case, so an object type named
            // filetype is read as a file-type URL.
            if (string.Equals(parameters[0], PARAM_OBJECTTYPE_FILE, StringComparison.OrdinalIgnoreCase))
            {
                // If the file type is missing from the path, we just fail silently (and return false here)
                if (parameters.Count >= 2 && !string.IsNullOrEmpty(parameters[1]))
                {
                    // The file icon lookup uses only the segment as written in the URL and does
                    // not consult the object type definition.
                    icon = CrossCraftyFileIcons.Get(parameters[1]);
                }
            }
            else
            {
                var objectTypeName = parameters[0];
                if (objectTypeDefinition.ObjectType.Name != (ObjectTypeName)objectTypeName)
                {
                    return false;
                }

                // A non-empty second segment selects the subtype icon; otherwise the record icon
                // is used, and any further segments are ignored.
                icon = parameters.Count >= 2 && !string.IsNullOrEmpty(parameters[1]) ? 
                    objectTypeDefinition.Icons.RecordSubTypeIcon(parameters[1]) : 
                    objectTypeDefinition.Icons.RecordIcon;
            }

            return icon != null;
        }

        private static bool TryExtractParametersFromUrl(string url, out string type, out IReadOnlyList<string> parameters)
        {
            type = null;
            parameters = null;

            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            var match = IconUrlRegex.Match(url);
            if (!match.Success)
            {
                return false;
            }

            type = match.Groups["type"].Value;            
            // Split keeps empty entries, so "Task//x" yields ["Task", "", "x"]; the params group
            // holds at least one character, so the list is never empty.
            parameters = match.Groups["params"].Value.Split('/');

            // A successful match already gives a non-empty type, since its group requires at least
            // one character.
            return !string.IsNullOrEmpty(type);
        }
    }

    /// <summary>
    /// Icon identified only by an id string, which the constructor stores as given.
    /// </summary>
    public class CrossTagIcon : CrossIcon
    {
        public string IconId { get; }

        public CrossTagIcon(string iconId)
        {
            IconId = iconId;
        }
    }
}
