using System.Reflection;

namespace DorvaLin.Core.Framework.Scripting.Interop
{
    /// <summary>
    /// A property of a script object as scripts see it.
    /// </summary>
    public class ScriptObjectProperty
    {
        internal ScriptObjectProperty(PropertyInfo propertyInfo, ScriptObjectPropertyAttribute attribute)
        {
            PropertyInfo = propertyInfo;
            Name = attribute.MemberName;
            Cached = attribute.Cached;
        }

        internal PropertyInfo PropertyInfo { get; }

        public string Name { get; }

        public bool Cached { get; }
    }
}
