/*
 * Base level contract with a display name and equality; Hidden is visible only inside this
 * assembly.
 */
using System;

namespace DorvaLin.Core.Framework.Data.Permission.Level
{
    public interface ICorePermissionLevel : IEquatable<ICorePermissionLevel>
    {
        string DisplayName { get; }

        internal bool Hidden { get; }
    }
}
