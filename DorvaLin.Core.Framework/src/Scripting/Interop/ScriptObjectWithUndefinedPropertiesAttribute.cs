using System;

namespace DorvaLin.Core.Framework.Scripting.Interop
{
    /// <summary>
    /// Marks a script object that answers names it does not declare through
    /// GetUndefinedPropertyValue; with CacheUndefinedProperties those answers are cached.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ScriptObjectWithUndefinedPropertiesAttribute : Attribute
    {
        public bool CacheUndefinedProperties { get; set; }
    }
}
