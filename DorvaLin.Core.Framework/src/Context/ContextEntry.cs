using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.Framework.Context
{
    /// <summary>
    /// Holds one named item of a context, as built by ContextFactory from an entry definition.
    /// </summary>
    public class ContextEntry
    {
        /// <summary>
        ///     The name of a context entry.
        /// </summary>
        public string Name { get; }

        /// <summary>
        ///     The context item stored in a context entry.
        /// </summary>
        public IContextItem Item { get; }

        /// <summary>
        ///     Indicates whether a context entry is flagged as the main item.
        /// </summary>
        public bool Primary { get; }

        /// <summary>
        ///     If the context item is imported from another context item, the source context item is assigned here.
        /// </summary>
        public IContextItem ImportSourceContextItem { get; }

        /// <summary>
        /// The import source is null for entries created directly instead of imported; an entry is
        /// not primary unless told so.
        /// </summary>
        public ContextEntry(string name, IContextItem contextItem, bool primary = false, IContextItem importSourceContextItem = null)
        {
            Name = name;
            Item = contextItem;
            Primary = primary;
            ImportSourceContextItem = importSourceContextItem;
        }
    }
}
