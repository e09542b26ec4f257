using System;

namespace DorvaLin.Core.Framework.Scripting.Interop
{
    /// <summary>
    /// Exposes a native method to scripts under the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ScriptObjectMethodAttribute : ScriptObjectMemberAttribute
    {
        public ScriptObjectMethodAttribute(string memberName) : base(memberName)
        {
        }
    }
}
