using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource.Icons;

namespace DorvaLin.Core.DSL.Model.Resources
{
    /// <summary>
    /// An icon defined by the app definitions: its kind, the parameters that identify it (e.g. app
    /// id and icon name, or object type name and sub type) and the hash under which the server
    /// delivers its image. Icons with the same kind, parameters and hash are equal.
    /// </summary>
    public class CrossCraftyIcon : CrossIcon
    {
        public CrossCraftyIconType Type { get; }

        /// <summary>
        /// The server's content hash of the icon image; null when the server sends none.
        /// </summary>
        public string Hash { get; }

        public IReadOnlyList<string> Parameters { get; }

        public int ParameterCount => Parameters.Count;

        protected CrossCraftyIcon(CrossCraftyIconType type, string hash, params string[] parameters)
        {
            Type = type;
            Hash = hash;
            Parameters = parameters;
        }

        public string GetParameterOrDefault(int index)
        {
            return Parameters.ElementAtOrDefault(index);
        }

        public static CrossCraftyIcon CreateInAppIcon(string hash, string inAppId)
        {
            return new CrossCraftyIcon(CrossCraftyIconType.InApp, hash, inAppId);
        }

        public static CrossCraftyIcon CreateFieldIcon(string hash, string inAppId, string iconName)
        {
            return new CrossCraftyIcon(CrossCraftyIconType.Field, hash, inAppId, iconName);
        }

        public static CrossCraftyIcon CreateCommandIcon(string hash, string inAppId, string iconName)
        {
            return new CrossCraftyIcon(CrossCraftyIconType.Command, hash, inAppId, iconName);
        }

        public static CrossCraftyIcon CreateRecordIcon(string hash, string objectTypeName)
        {
            return new CrossCraftyIcon(CrossCraftyIconType.Record, hash, objectTypeName);
        }

        public static CrossCraftyIcon CreateRecordSubTypeIcon(string hash, string objectTypeName, string subType)
        {
            return new CrossCraftyIcon(CrossCraftyIconType.Record, hash, objectTypeName, subType);
        }

        public static CrossCraftyIcon CreateViewIcon(string hash, string objectTypeName)
        {
            return new CrossCraftyIcon(CrossCraftyIconType.View, hash, objectTypeName);
        }

        public static CrossCraftyIcon CreateViewKindIcon(string hash, string objectTypeName, string viewKind)
        {
            return new CrossCraftyIcon(CrossCraftyIconType.View, hash, objectTypeName, viewKind);
        }

        public static CrossCraftyIcon CreateLinkWithIcon(string hash, string objectTypeName)
        {
            return new CrossCraftyIcon(CrossCraftyIconType.LinkWith, hash, objectTypeName);
        }

        public static CrossCraftyIcon CreateFileIcon(string fileType)
        {
            return new CrossCraftyIcon(CrossCraftyIconType.File, null, fileType?.ToLowerInvariant());
        }

        public override bool Equals(object obj)
        {
            return obj is CrossCraftyIcon other
                   && other.Type == Type
                   && other.Hash == Hash
                   && other.Parameters.SequenceEqual(Parameters);
        }

        public override int GetHashCode()
        {
            var hashCode = (int) Type;
            foreach (var parameter in Parameters)
            {
                hashCode = hashCode * 31 + (parameter?.GetHashCode() ?? 0);
            }

            return hashCode * 31 + (Hash?.GetHashCode() ?? 0);
        }

        public override string ToString()
        {
            return Type + "/" + string.Join("/", Parameters) + (Hash != null ? "#" + Hash : string.Empty);
        }
    }

    /// <summary>
    /// Command icons that come with the client rather than with an app's resources: platform icons
    /// live under "smartdesign.base", the mobile client's own under "dorvalin.internal".
    /// </summary>
    public static class CrossCraftyCommandIcons
    {
        public static CrossCraftyIcon GetResourceIcon(string inAppId, string iconId)
        {
            if (string.IsNullOrEmpty(iconId))
            {
                return null;
            }

            return CrossCraftyIcon.CreateCommandIcon(null, inAppId, iconId);
        }

        public static CrossCraftyIcon GetPlatformIcon(string iconId)
        {
            return GetResourceIcon("smartdesign.base", iconId);
        }

        public static CrossCraftyIcon GetMobileInternalIcon(string iconId)
        {
            return GetResourceIcon("dorvalin.internal", iconId);
        }
    }
}
