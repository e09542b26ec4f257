using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.Framework.Data.Tagging
{
    /// <summary>
    /// Collection of <see cref="ICoreTag"/> that are actually set at one <see cref="ICoreObject"/>.
    /// </summary>
    internal class CoreTagCollection : ICoreTagCollection
    {
        /// <inheritdoc />
        public IReadOnlyList<ICoreTag> Tags { get; }

        /// <summary>
        /// The tags are copied into a new list, so changes to the source sequence later are not
        /// seen.
        /// </summary>
        public CoreTagCollection(IEnumerable<ICoreTag> tags) => Tags = new List<ICoreTag>(tags);

        /// <summary>
        /// One shared empty instance; because Tags is read-only, sharing it is harmless.
        /// </summary>
        public static ICoreTagCollection Empty { get; } = new CoreTagCollection(Enumerable.Empty<ICoreTag>());
    }
}
