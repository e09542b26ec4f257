using System.Reflection;

namespace DorvaLin.Core.Framework.Scripting.Interop
{
    /// <summary>
    /// A method of a script object as scripts see it.
    /// </summary>
    public class ScriptObjectMethod
    {
        internal ScriptObjectMethod(MethodInfo methodInfo, ScriptObjectMethodAttribute attribute)
        {
            MethodInfo = methodInfo;
            Name = attribute.MemberName;
        }

        internal MethodInfo MethodInfo { get; }

        public string Name { get; }
    }
}
