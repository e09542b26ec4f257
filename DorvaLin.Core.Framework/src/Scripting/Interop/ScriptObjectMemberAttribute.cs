using System;

namespace DorvaLin.Core.Framework.Scripting.Interop
{
    /// <summary>
    /// Base for attributes that expose a native member to scripts under the given name.
    /// </summary>
    public abstract class ScriptObjectMemberAttribute : Attribute
    {
        public string MemberName { get; }
        protected ScriptObjectMemberAttribute(string memberName)
        {
            MemberName = memberName;
        }
    }
}
