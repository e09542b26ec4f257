using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL;
using DorvaLin.Core.DSL.Model.Context.Item;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.Model.Context.Item
{
    /// <summary>
    /// Lookups walk the entries in insertion order and return the first match, or null when nothing
    /// matches.
    /// </summary>
    public static class ContextDefinitionExtensions
    {
        /// <summary>
        /// Gets all context item of a certain type (TContextItemDefinition).
        /// </summary>
        /// <typeparam name="TContextItemDefinition">The desired context item type.</typeparam>
        public static IEnumerable<TContextItemDefinition> GetItemsOfType<TContextItemDefinition>(this ContextDefinition contextDefinition)
            where TContextItemDefinition : ContextItemDefinition
        {
            // OfType drops null items, such as those the factory returns for unknown types, and
            // items of other types.
            return contextDefinition.Entries
                .Select(entryDefinition => entryDefinition.Item)
                .OfType<TContextItemDefinition>();
        }

        /// <summary>
        /// Retrieves the primary context item of the desired type (TContextItemDefinition).
        /// </summary>
        /// <typeparam name="TContextItemDefinition">The desired context item type.</typeparam>
        public static TContextItemDefinition GetPrimaryItemOfType<TContextItemDefinition>(this ContextDefinition contextDefinition)
            where TContextItemDefinition : ContextItemDefinition
        {
            // A primary entry of another type is skipped rather than reported. If several primary
            // entries match, the first one wins.
            return contextDefinition.Entries
                .Where(entryDefinition => entryDefinition.Primary)
                .Select(entryDefinition => entryDefinition.Item)
                .OfType<TContextItemDefinition>()
                .FirstOrDefault();
        }

        /// <summary>
        /// Retrieves the context item of the desired type (TContextItemDefinition) with the specified name.
        /// </summary>
        /// <typeparam name="TContextItemDefinition">The desired context item type.</typeparam>
        public static TContextItemDefinition GetItemWithName<TContextItemDefinition>(this ContextDefinition contextDefinition, string name)
            where TContextItemDefinition : ContextItemDefinition
        {
            // Names compare ordinally and case-sensitively. A same-named entry of the wrong type
            // is passed over, and a later same-named entry of the right type is returned instead.
            return contextDefinition.Entries
                .Where(entryDefinition => string.Equals(entryDefinition.Name, name, StringComparison.Ordinal))
                .Select(entryDefinition => entryDefinition.Item)
                .OfType<TContextItemDefinition>()
                .FirstOrDefault();
        }
    }
}
