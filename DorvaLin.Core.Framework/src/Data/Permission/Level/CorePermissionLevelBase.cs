/*
 * Base for permission level values that pair a struct type code with an optional struct backend
 * level, with a display name and a hidden flag alongside. Equality and hashing use only the type
 * code and the backend level.
 */
using System;

namespace DorvaLin.Core.Framework.Data.Permission.Level
{
    internal abstract class CorePermissionLevelBase<TType, TBackendLevel> : ICorePermissionLevel<TBackendLevel>, ICorePermissionLevel, IEquatable<ICorePermissionLevel>
        where TType : struct
        where TBackendLevel : struct
    {
        private readonly bool _hidden;
        private readonly TBackendLevel? _backendLevel;

        public TType Type { get; }
        public string DisplayName { get; }

        bool ICorePermissionLevel.Hidden => _hidden;
        TBackendLevel? ICorePermissionLevel<TBackendLevel>.BackendLevel => _backendLevel;

        internal CorePermissionLevelBase(TType type, string displayName, TBackendLevel? backendLevel, bool hidden)
        {
            Type = type;
            DisplayName = displayName;
            _backendLevel = backendLevel;
            _hidden = hidden;
        }

        public override bool Equals(object other)
        {
            // Resolves to the protected overload, which compares type code and backend level but
            // does not require the same runtime type.
            return Equals(other as CorePermissionLevelBase<TType, TBackendLevel>);
        }

        public bool Equals(ICorePermissionLevel other)
        {
            if (other == null)
                return false;
            // Both sides must have the same runtime class, so two subclasses that share a type
            // code never match through this overload.
            return ((Equals(GetType(), other.GetType()))
                    && (other is CorePermissionLevelBase<TType, TBackendLevel> t)
                    && Type.Equals(t.Type)
                    && Equals(_backendLevel, t._backendLevel));
        }

        protected bool Equals(CorePermissionLevelBase<TType, TBackendLevel> other)
        {
            return other != null && Type.Equals(other.Type) && Equals(_backendLevel, other._backendLevel);
        }

        public override int GetHashCode()
        {
            // Multiplication binds before XOR; a backend level with no value hashes to 0, so only
            // Type contributes in that case.
            return Type.GetHashCode() * 397 ^ _backendLevel.GetHashCode();
        }
    }
}
