using System.Linq;
using System.Text.RegularExpressions;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Common.Resources.Icons {
    public class CrossIcon : System.IEquatable<CrossIcon> {
        // ReSharper disable once InconsistentNaming
        private const string PREFIX = "app://APP/";
        /// <summary>
        /// These are the type segments of the URL. File and view icons have no segment of their
        /// own: a file icon is written as objecttype with filetype as its first parameter, and a
        /// view icon as objecttype with _LIST appended to the object type.
        /// </summary>
        private const string TYPE_OBJECTTYPE = "objecttype";
        private const string TYPE_DATAOBJECT = "dataobject";
        private const string TYPE_FIELD = "field";
        private const string PARAM0_FILE = "filetype";
        private const string PARAM0_VIEW_SUFFIX = "_LIST";

        private static readonly Regex UrlRegex = new Regex(@"^app:\/\/APP\/(?'type'[^\/]+)\/(?'params'[^?]+)(?:\\?.+)*$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Cache for Url, filled on first read; a parameter list changed after that read would not
        /// be reflected in it.
        /// </summary>
        private string _url;

        public CrossIconType Type { get; }
        public int ParameterCount => Parameters.Count;
        public System.Collections.Generic.IReadOnlyList<string> Parameters { get; }

        /// <summary>
        /// ElementAtOrDefault returns null for any index outside the list, negative ones included,
        /// so optional parameters such as a subtype can be read without checking the count.
        /// </summary>
        public string GetParameterOrDefault(int index) {
            return Parameters.ElementAtOrDefault(index);
        }

        public string Url => _url ?? (_url = GenerateUrl());

        /// <summary>
        /// Both constructors keep the given list or array as it is, without copying or validating
        /// it; the factories and TryCreate decide what the parameters are.
        /// </summary>
        internal CrossIcon(CrossIconType type, System.Collections.Generic.IReadOnlyList<string> parameters) {
            Type = type;
            Parameters = parameters;
        }

        internal CrossIcon(CrossIconType type, params string[] parameters) {
            Type = type;
            Parameters = parameters;
        }

        /// <summary>
        /// Lets an icon be used wherever a URL string is expected; converting a null icon throws,
        /// because Url is read on it.
        /// </summary>
        public static implicit operator string(CrossIcon reference) => reference.Url;

        /// <summary>
        /// Without an instance GUID this falls back to an object type icon. Otherwise the
        /// parameters are the object type, the GUID text and, if it is not empty, the subtype,
        /// giving dataobject/{type}/{guid}/{subType}.
        /// </summary>
        public static CrossIcon CreateDataObjectIcon(ObjectTypeName objectTypeName, GUID gguid, string subType = null) {
            if (gguid == null) {
                return CreateObjectTypeIcon(objectTypeName, subType);
            }

            return !string.IsNullOrEmpty(subType)
                ? new CrossIcon(CrossIconType.DataObject, objectTypeName, gguid.ToString(), subType)
                : new CrossIcon(CrossIconType.DataObject, objectTypeName, gguid.ToString());
        }

        /// <summary>
        /// An empty subtype is left out rather than stored, because joining an empty last parameter
        /// would end the URL with a slash.
        /// </summary>
        public static CrossIcon CreateObjectTypeIcon(ObjectTypeName objectTypeName, string subType = null) {
            return !string.IsNullOrEmpty(subType)
                ? new CrossIcon(CrossIconType.ObjectType, objectTypeName, subType)
                : new CrossIcon(CrossIconType.ObjectType, objectTypeName);
        }

        public static CrossIcon CreateViewIcon(ObjectTypeName objectTypeName, string viewKind = null) {
            return !string.IsNullOrEmpty(viewKind)
                ? new CrossIcon(CrossIconType.View, objectTypeName, viewKind)
                : new CrossIcon(CrossIconType.View, objectTypeName);
        }

        /// <summary>
        /// The file type is lowercased before it is stored, so both the URL and the backend lookup
        /// get it in lower case; a null file type gives a one-element list holding null.
        /// </summary>
        public static CrossIcon CreateFileIcon(string fileType) {
            return new CrossIcon(CrossIconType.File, fileType?.ToLowerInvariant());
        }

        public static CrossIcon CreateFieldIcon(string iconName, string inAppId) {
            return new CrossIcon(CrossIconType.Field, inAppId, iconName);
        }

        public static CrossIcon CreateFieldIcon(IAbstractFieldDefinition fieldDefinition) {
            var iconName = fieldDefinition?.IconName;
            // Only names under platform:field/ produce an icon; a null definition, an empty name
            // or any other prefix returns null. The prefix is cut off and the rest is stored after
            // a fixed app id, so platform:field/phone ends as the second parameter phone.
            if (string.IsNullOrEmpty(iconName) ||
                !iconName.StartsWith("platform:field/",
                    System.StringComparison.Ordinal)) {
                return null;
            }

            iconName = iconName.Substring("platform:field/".Length);
            return new CrossIcon(CrossIconType.Field,
                "smartdesign.base", iconName);
        }

        /// <summary>
        /// Returns false for null, empty or non-matching text, and when TryCreate rejects the
        /// parsed type or parameters.
        /// </summary>
        public static bool TryCreateFromUrl(string url, out CrossIcon icon) {
            icon = null;
            if (string.IsNullOrEmpty(url)) {
                return false;
            }

            var match = UrlRegex.Match(url);
            if (!match.Success) {
                return false;
            }

            string type = match.Groups["type"].Value;
            // Empty segments are dropped, so CONTACT//x yields two parameters, and a trailing
            // slash adds none.
            var parameters = match.Groups["params"].Value.Split(new[] {'/'}, System.StringSplitOptions.RemoveEmptyEntries)
                .ToList();

            return TryCreate(type, parameters, out icon);
        }

        private static bool TryCreate(string type, System.Collections.Generic.List<string> parameters, out CrossIcon icon) {
            // The type is compared case-sensitively here, so only lowercase type segments succeed,
            // even though the regex matches the prefix ignoring case.
            switch (type) {
                case TYPE_OBJECTTYPE: {
                    return TryCreateObjectTypeIcon(parameters, out icon);
                }
                case TYPE_DATAOBJECT: {
                    return TryCreateDataObjectIcon(parameters, out icon);
                }
                case TYPE_FIELD: {
                    // Field icons need at least the app id and the icon name; any further segments
                    // are kept.
                    icon = parameters.Count < 2
                        ? null
                        : new CrossIcon(CrossIconType.Field, parameters);
                    return icon != null;
                }
            }

            icon = null;
            return false;
        }

        /// <summary>
        /// Chooses among three kinds by the first parameter. objecttype/filetype/pdf gives a File
        /// icon [pdf]; objecttype/contact_list/x gives a View icon [CONTACT, x]; objecttype/contact
        /// gives an ObjectType icon [CONTACT].
        /// </summary>
        private static bool TryCreateObjectTypeIcon(System.Collections.Generic.List<string> parameters,
            out CrossIcon icon) {
            icon = null;
            if (parameters.Count == 0 || string.IsNullOrEmpty(parameters[0])) {
                return false;
            }

            // filetype counts only when a segment follows it: a lone filetype falls through to the
            // last branch and becomes object type FILETYPE. Segments after the file type are
            // dropped.
            if (parameters.Count >= 2 &&
                string.Equals(parameters[0], PARAM0_FILE, System.StringComparison.OrdinalIgnoreCase)) {
                icon = new CrossIcon(CrossIconType.File, parameters[1]);
            }
            else if (parameters[0].EndsWith(PARAM0_VIEW_SUFFIX, System.StringComparison.OrdinalIgnoreCase)) {
                // The list is changed in place; it belongs to this parse and becomes the icon's
                // Parameters.
                parameters[0] = parameters[0]
                    .Substring(0, parameters[0].Length - PARAM0_VIEW_SUFFIX.Length)
                    .ToUpperInvariant();
                icon = new CrossIcon(CrossIconType.View, parameters);
            }
            else {
                parameters[0] = parameters[0].ToUpperInvariant();
                icon = new CrossIcon(CrossIconType.ObjectType, parameters);
            }

            return true;
        }

        private static bool TryCreateDataObjectIcon(System.Collections.Generic.List<string> parameters, out CrossIcon icon) {
            icon = null;
            // Needs an object type and a GUID that parses; the stored GUID text is then whatever
            // GUID.ToString gives for the parsed value, not the spelling in the input.
            if (parameters.Count < 2 || string.IsNullOrEmpty(parameters[0]) ||
                !GUID.TryParse(parameters[1], out var instanceGuid)) {
                return false;
            }

            parameters[0] = parameters[0].ToUpperInvariant();
            parameters[1] = instanceGuid.ToString();

            icon = new CrossIcon(CrossIconType.DataObject, parameters);
            return true;
        }

        private string GenerateUrl() {
            switch (Type) {
                case CrossIconType.DataObject:
                    return PREFIX + TYPE_DATAOBJECT + "/" + string.Join("/", Parameters);
                case CrossIconType.ObjectType:
                    return PREFIX + TYPE_OBJECTTYPE + "/" + string.Join("/", Parameters);
                case CrossIconType.File:
                    return PREFIX + TYPE_OBJECTTYPE + "/" + PARAM0_FILE + "/" + string.Join("/", Parameters);
                case CrossIconType.View: {
                    string objectTypeName = Parameters.ElementAtOrDefault(0);
                    string subType = string.Join("/", Parameters.Skip(1));
                    return string.IsNullOrEmpty(subType)
                        ? PREFIX + TYPE_OBJECTTYPE + "/" + objectTypeName + PARAM0_VIEW_SUFFIX
                        : PREFIX + TYPE_OBJECTTYPE + "/" + objectTypeName + PARAM0_VIEW_SUFFIX + "/" + subType;
                }
                case CrossIconType.Field:
                    return PREFIX + TYPE_FIELD + "/" + string.Join("/", Parameters);
                default:
                    return PREFIX;
            }
        }

        /// <summary>
        /// Compares URLs ordinally and ignores case; a null other gives false, because this Url is
        /// never null.
        /// </summary>
        public bool Equals(CrossIcon other) =>
            string.Equals(Url, other?.Url, System.StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => (obj as CrossIcon) != null && Equals(obj as CrossIcon);

        /// <summary>
        /// Hashes the invariant lowercase URL, to go with the case-insensitive Equals.
        /// </summary>
        public override int GetHashCode() => Url?.ToLowerInvariant().GetHashCode() ?? 0;

        public delegate System.Threading.Tasks.Task<System.IO.Stream> BackendStreamDelegate(LorleRix.Backend.IBackend backend,
            int width, int height);

        /// <summary>
        /// Each read returns a new delegate bound to this instance. DataObject and Field icons, and
        /// any other type, get GetNoneAsync, whose stream is null, so callers must handle a null
        /// stream.
        /// </summary>
        public BackendStreamDelegate DownloadDelegate {
            get {
                switch (Type) {
                    case CrossIconType.ObjectType:
                        return GetObjectTypeIconAsync;
                    case CrossIconType.File:
                        return GetFileTypeIconAsync;
                    case CrossIconType.View:
                        return GetViewIconAsync;
                    default:
                        return GetNoneAsync;
                }
            }
        }

        /// <summary>
        /// Sends the object type name and the optional subtype (null when absent) with the
        /// requested size; the view variant differs only in the icon kind it asks for.
        /// </summary>
        private async System.Threading.Tasks.Task<System.IO.Stream> GetObjectTypeIconAsync(LorleRix.Backend.IBackend backend,
            int width, int height) {
            var iconResponse = await backend.GetObjectTypeIcon(LorleRix.DomainEntity.ObjectTypeIconType.Record,
                GetParameterOrDefault(0), GetParameterOrDefault(1), width, height);
            return iconResponse.Stream;
        }

        private async System.Threading.Tasks.Task<System.IO.Stream> GetViewIconAsync(LorleRix.Backend.IBackend backend,
            int width, int height) {
            var iconResponse = await backend.GetObjectTypeIcon(LorleRix.DomainEntity.ObjectTypeIconType.View,
                GetParameterOrDefault(0), GetParameterOrDefault(1), width, height);
            return iconResponse.Stream;
        }

        private async System.Threading.Tasks.Task<System.IO.Stream> GetFileTypeIconAsync(LorleRix.Backend.IBackend backend,
            int width, int height) {
            // Only the first parameter, the file type, is sent.
            var iconResponse = await backend.GetFileTypeIcon(GetParameterOrDefault(0), width, height);
            return iconResponse.Stream;
        }

        private System.Threading.Tasks.Task<System.IO.Stream> GetNoneAsync(LorleRix.Backend.IBackend _, int __, int ___)
            => System.Threading.Tasks.Task.FromResult((System.IO.Stream)null);
    }
}
