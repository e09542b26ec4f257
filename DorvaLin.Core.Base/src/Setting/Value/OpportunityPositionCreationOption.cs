using System;

namespace DorvaLin.Core.Base.Setting.Value
{
    /// <summary>
    /// Describe the ways a user can create new opportunity positions
    /// </summary>
    [Flags]
    public enum OpportunityPositionCreationOption
    {
        /// <summary>
        /// Disable the creation of any opportunity position
        /// </summary>
        None = 0,

        /// <summary>
        /// Allow the user to create manual single positions
        /// </summary>
        Position = 1,

        /// <summary>
        /// Allow the user to create multiple ordered positions
        /// </summary>
        ProductCatalog = 2,

        /// <summary>
        /// Allow the user to create opportunity position groups
        /// </summary>
        Group = 4,

        /// <summary>
        /// Enable every possible way for the user to create new opportunity positions. It is equal to
        /// combining <see cref="Position"/>, <see cref="ProductCatalog"/> and <see cref="Group"/>
        /// </summary>
        All = 7,
    }
}
