using System;

namespace DorvaLin.Core.Base.Setting.Server.Core
{
    /// <summary>
    /// Marks a type that is not itself a server setting.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SettingIgnoreAttribute : Attribute
    {
    }
}
