using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Context.Constraint;
using DorvaLin.Core.DSL.Model.Context.Item;

namespace DorvaLin.Core.DSL.Model.Context
{
    /// <summary>
    /// The global context. Defines a set of names and corresponding context items.
    /// </summary>
    public class ContextDefinition
    {
        /// <summary>
        /// Kept in insertion order. Name lookups in ContextDefinitionExtensions return the first
        /// match, so order decides which of two same-named entries wins.
        /// </summary>
        private readonly IList<ContextEntryDefinition> _entries = new List<ContextEntryDefinition>();

        /// <summary>
        /// All entries in the context.
        /// </summary>
        public IEnumerable<ContextEntryDefinition> Entries => _entries;

        ///  <summary>
        /// Only those entries that have been imported into the context (as opposed to newly created ones).
        ///  </summary>
        public IEnumerable<ContextEntryDefinition> ImportedEntries => _entries.Where(entry => entry.Imported);

        /// <summary>
        /// Adds an entry definition to the context definition.
        /// </summary>
        /// <param name="contextEntryDefinition">The entry definition.</param>
        public void Add(ContextEntryDefinition contextEntryDefinition)
        {
            // Neither duplicate names nor several primary entries are rejected here. A null item
            // is also accepted and is skipped by the typed lookups.
            _entries.Add(contextEntryDefinition);
        }

        /// <summary>
        /// Adds an entry definition to the context definition, identified by a name.
        /// </summary>
        /// <param name="name">The name of the context entry.</param>
        /// <param name="contextItemDefinition">The context item to add.</param>
        /// <param name="primary">Optional. True if the context item is the primary context item.</param>
        /// <param name="imported">Optional. True if the context item is imported from a previous context.</param>
        public void Add(string name, ContextItemDefinition contextItemDefinition, bool primary = false, bool imported = false)
        {
            // Optional and Role keep their defaults (false and null). To set them, the caller must
            // create the entry and use the other overload.
            _entries.Add(new ContextEntryDefinition(name, contextItemDefinition) { Primary = primary, Imported = imported });
        }

        /// <summary>
        /// Removes an entry defination from the context definition.
        /// </summary>
        /// <param name="contextEntryDefinition">The entry definition to remove.</param>
        public void Remove(ContextEntryDefinition contextEntryDefinition)
        {
            // ContextEntryDefinition does not override Equals, so only this exact instance is
            // removed. Nothing happens if it is absent.
            _entries.Remove(contextEntryDefinition);
        }
    }

    /// <summary>
    /// An entry in a context definition.
    /// </summary>
    public class ContextEntryDefinition
    {
        /// <summary>
        /// The name of the context item.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// True, if the context item is the primary context item.
        /// </summary>
        public bool Primary { get; set; }

        /// <summary>
        /// True, if the context item has been imported from a previous context.
        /// </summary>
        public bool Imported { get; set; }

        /// <summary>
        /// True, if the context item is optional. Default false.
        /// </summary>
        public bool Optional { get; set; }

        /// <summary>
        /// Optional. A role assigned to this context item.
        /// </summary>
        public string Role { get; set; }

        /// <summary>
        /// The item behind this entry.
        /// </summary>
        public ContextItemDefinition Item { get; }

        /// <summary>
        /// Name and Item are fixed after construction, while the flags stay settable by the reader.
        /// </summary>
        public ContextEntryDefinition(string name, ContextItemDefinition contextItemDefinition)
        {
            Name = name;
            Item = contextItemDefinition;
        }
    }
}
