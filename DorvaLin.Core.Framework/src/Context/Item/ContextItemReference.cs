/*
 * Identifies a context item by name, with a null or empty name standing for the one primary item.
 */
namespace DorvaLin.Core.Framework.Context.Item
{
    using System;

    public readonly struct ContextItemReference : IEquatable<ContextItemReference>
    {
        /// <summary>
        /// A null or empty name returns Primary, so CreateNamed("") equals Primary.
        /// </summary>
        public static ContextItemReference CreateNamed(string contextItemName)
            => string.IsNullOrEmpty(contextItemName) ? Primary : new ContextItemReference(contextItemName);

        public static ContextItemReference Primary { get; } = new ContextItemReference("");
        internal string Name { get; }
        internal bool IsPrimary => string.IsNullOrEmpty(Name);

        private ContextItemReference(string contextItemName)
            => Name = contextItemName;

        /// <summary>
        /// A default instance has a null Name, which still counts as primary, so it equals Primary
        /// even though null and "" differ ordinally.
        /// </summary>
        public bool Equals(ContextItemReference other)
            => IsPrimary && other.IsPrimary || string.Equals(Name, other.Name, StringComparison.Ordinal);

        public override bool Equals(object obj)
            => obj is ContextItemReference reference && Equals(reference);

        /// <summary>
        /// Null is hashed as empty so that the default instance hashes like Primary, which keeps
        /// hashing in line with Equals.
        /// </summary>
        public override int GetHashCode()
            => (Name ?? string.Empty).GetHashCode();
    }
}
