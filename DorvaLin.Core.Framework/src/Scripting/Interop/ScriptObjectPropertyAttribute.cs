using System;

namespace DorvaLin.Core.Framework.Scripting.Interop
{
    /// <summary>
    /// Exposes a native property to scripts under the given name; a cached property keeps its
    /// first value until the script object's property cache is cleared.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ScriptObjectPropertyAttribute : ScriptObjectMemberAttribute
    {
        public ScriptObjectPropertyAttribute(string memberName) : base(memberName)
        {
        }

        public bool Cached { get; set; }
    }
}
