using System.Reflection;

namespace DorvaLin.Core.Base.Interface
{
    /// <summary>
    /// AppConstructAssemblies keeps the order from core to product, so later entries are the more
    /// specific ones.
    /// </summary>
    public interface IAssemblyRepository
    {
        /// <summary>
        /// Cross-platform core assembly of our domain-specific soulutions.
        /// </summary>
        Assembly CrossCoreAssembly { get; }

        /// <summary>
        /// Cross-platform assembly where all dorvaLin and customer products are placed.
        /// </summary>
        Assembly CrossProductAssembly { get; }

        /// <summary>
        /// Platform-specific core assembly of our domain-specific soulutions.
        /// </summary>
        Assembly PlatformCoreAssembly { get; }

        /// <summary>
        /// Platform-specific assembly where all dorvaLin and customer products are placed.
        /// </summary>
        Assembly PlatformProductAssembly { get; }

        /// <summary>
        /// All app construct assemblies in the order from the core to the product
        /// </summary>
        Assembly[] AppConstructAssemblies { get; }
    }
}
