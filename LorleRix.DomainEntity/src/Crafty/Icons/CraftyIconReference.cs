/*
 * Describes an icon request as a type string, up to two named parameters and a size. The
 * constructors are private, so the static factories are the only way to build one. Each factory
 * fixes the type and parameter names, and every factory sets width and height to the same size
 * argument. The parameter names are internal while their values are public. The DataObject
 * overload that takes a subtype falls back to the one-parameter form when the subtype is null or
 * empty, leaving the second name and value null.
 */
namespace LorleRix.DomainEntity.Crafty.Icons
{
    public class CraftyIconReference
    {
        public string Type { get; }
        /// <summary>
        /// Holds one of the PARAM_ constants, such as "appId" or "objectType", naming the value in
        /// Param1.
        /// </summary>
        internal string Param1Name { get; }
        public string Param1 { get; }
        /// <summary>
        /// Null for references built with one parameter, such as App, View or File.
        /// </summary>
        internal string Param2Name { get; }
        public string Param2 { get; }
        public int Width { get; }
        public int Height { get; }

        private const string PARAM_APPID = "appId";
        private const string PARAM_ICON = "icon";
        private const string PARAM_OBJECTTYPE = "objectType";
        private const string PARAM_SUBTYPE = "subType";
        private const string PARAM_FILETYPE = "fileType";

        public static CraftyIconReference App(string appId, int size)
        {
            return new CraftyIconReference("app", PARAM_APPID, appId, size, size);
        }

        public static CraftyIconReference Icon(string appId, string iconId, int size)
        {
            // "icon" serves both as this reference's type and as the name of its second parameter,
            // which carries iconId.
            return new CraftyIconReference(PARAM_ICON, PARAM_APPID, appId, PARAM_ICON, iconId, size, size);
        }

        public static CraftyIconReference Field(string appId, string iconId, int size)
        {
            // Same parameters as Icon; only the type string "field" tells the two apart.
            return new CraftyIconReference("field", PARAM_APPID, appId, PARAM_ICON, iconId, size, size);
        }

        public static CraftyIconReference DataObject(string objectType, int size)
        {
            return new CraftyIconReference("dataobject", PARAM_OBJECTTYPE, objectType, size, size);
        }

        public static CraftyIconReference DataObject(string objectType, string subType, int size)
        {
            if (string.IsNullOrEmpty(subType))
            {
                return DataObject(objectType, size);
            }

            return new CraftyIconReference("dataobject", PARAM_OBJECTTYPE, objectType, PARAM_SUBTYPE, subType, size, size);
        }

        public static CraftyIconReference View(string objectType, int size)
        {
            return new CraftyIconReference("view", PARAM_OBJECTTYPE, objectType, size, size);
        }

        public static CraftyIconReference LinkWith(string objectType, int size)
        {
            return new CraftyIconReference("linkwith", PARAM_OBJECTTYPE, objectType, size, size);
        }

        public static CraftyIconReference File(string fileType, int size)
        {
            return new CraftyIconReference("file", PARAM_FILETYPE, fileType, size, size);
        }

        /// <summary>
        /// One-parameter form: it delegates to the full constructor with a null second name and
        /// value.
        /// </summary>
        private CraftyIconReference(string type, string param1Name, string param1Value, int width, int height)
            : this(type, param1Name, param1Value, null, null, width, height)
        {
        }

        private CraftyIconReference(string type, string param1Name, string param1Value, string param2Name, string param2Value, int width, int height)
        {
            Type = type;
            Param1Name = param1Name;
            Param1 = param1Value;
            Param2Name = param2Name;
            Param2 = param2Value;
            Width = width;
            Height = height;
        }
    }
}
