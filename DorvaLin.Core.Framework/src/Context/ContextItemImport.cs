/*
 * Immutable pairing of an import name with the context item to import, and the factory matches
 * entries to imports by that name.
 */
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.Framework.Context
{
    public class ContextItemImport
    {
        public string ImportName { get; }

        public IContextItem ContextItem { get; }

        public ContextItemImport(string importName, IContextItem contextItem)
        {
            ImportName = importName;
            ContextItem = contextItem;
        }
    }
}
