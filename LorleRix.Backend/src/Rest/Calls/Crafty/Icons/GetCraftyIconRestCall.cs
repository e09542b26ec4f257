/*
 * Builds an icon request from an icon reference. The reference's type picks the path segment (icon
 * or fieldicon) and decides which of AppId, IconId, Type and SubType receive Param1 and Param2.
 * Width and Height are copied in every case. The properties exist to fill the {Name} placeholders
 * in the path and query attributes.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Crafty.Icons;

namespace LorleRix.Backend.Rest.Calls.Crafty.Icons
{
    [RestPath("apps/{Path}")]
    [QueryParameter("app", "{AppId}")]
    [QueryParameter("icon", "{IconId}")]
    [QueryParameter("type", "{Type}")]
    [QueryParameter("subtype", "{SubType}")]
    [QueryParameter("w", "{Width}")]
    [QueryParameter("h", "{Height}")]
    public class GetCraftyIconRestCall : XrmRestCall<StreamWithETag>, IETagRestCall
    {
        private const string PATH_ICON = "icon";
        private const string PATH_FIELDICON = "fieldicon";
        private const string TYPE_FILETYPE = "filetype";
        private const string TYPE_SUFFIX_VIEW = "-VIEW";
        private const string TYPE_SUFFIX_LINKWITH = "-LINKWITH";

        public string Path { get; }
        public string AppId { get; }
        public string IconId { get; }
        public string Type { get; }
        public string SubType { get; }
        public int Width { get; }
        public int Height { get; }
        public string IfNoneMatchEtag { get; set; }

        public GetCraftyIconRestCall(CraftyIconReference iconReference)
        {
            // "icon" is the default; only the "field" case switches to "fieldicon".
            Path = PATH_ICON;
            Width = iconReference.Width;
            Height = iconReference.Height;
            // Matching is case-sensitive, and an unmatched type leaves all four string properties
            // null.
            switch (iconReference.Type)
            {
                case "app":
                    AppId = iconReference.Param1;
                    break;
                case "icon":
                    AppId = iconReference.Param1;
                    IconId = iconReference.Param2;
                    break;
                case "field":
                    Path = PATH_FIELDICON;
                    AppId = iconReference.Param1;
                    IconId = iconReference.Param2;
                    break;

                case "dataobject":
                    // Example: Param1 "contact" and Param2 "x" give Type "CONTACT" and SubType
                    // "x".
                    Type = iconReference.Param1?.ToUpperInvariant();
                    SubType = iconReference.Param2;
                    break;

                case "view":
                    // Param1 "task" gives "TASK-VIEW"; a null Param1 still gives "-VIEW", since
                    // null concatenates as empty.
                    Type = iconReference.Param1?.ToUpperInvariant() + TYPE_SUFFIX_VIEW;
                    SubType = iconReference.Param2;
                    break;
                case "linkwith":
                    Type = iconReference.Param1?.ToUpperInvariant() + TYPE_SUFFIX_LINKWITH;
                    break;
                case "file":
                    // Here Param1 becomes the subtype, upper-cased, so "pdf" gives SubType "PDF"
                    // with Type "filetype".
                    Type = TYPE_FILETYPE;
                    SubType = iconReference.Param1?.ToUpperInvariant();
                    break;
            }
        }
    }
}
