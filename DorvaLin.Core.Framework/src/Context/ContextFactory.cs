/*
 * Builds contexts from a context definition by turning each entry definition into a context entry.
 * The entry's item is either freshly created by the item factory or imported from a matching item
 * in the supplied context match. The finished entries are handed to a new Context together with
 * the repositories and query filter factory this factory holds. Every overload ends in the
 * enumerable overload, so an empty context is simply one built from zero entries.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.QueryFilter;

namespace DorvaLin.Core.Framework.Context
{
    public class ContextFactory : IContextFactory
    {
        private readonly IContextItemFactory _contextItemFactory;
        private readonly IContextItemImporter _contextItemImporter;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;
        private readonly IQueryFilterFactory _queryFilterFactory;

        public ContextFactory(IContextItemFactory contextItemFactory, IContextItemImporter contextItemImporter,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IPermissionOwnerRepository permissionOwnerRepository, IQueryFilterFactory queryFilterFactory)
        {
            _contextItemFactory = contextItemFactory;
            _contextItemImporter = contextItemImporter;
            _permissionOwnerRepository = permissionOwnerRepository;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _queryFilterFactory = queryFilterFactory;
        }

        public IContext CreateContext(ContextDefinition contextDefinition, FormState formState, ContextMatch contextMatch)
        {
            var contextEntries = new List<ContextEntry>();

            // A null definition yields an empty context, while a null context match only matters
            // for imported entries.
            if (contextDefinition == null)
                return CreateEmptyContext();

            foreach (var contextEntryDefinition in contextDefinition.Entries)
            {
                IContextItem item = null;
                IContextItem importSourceItem = null;

                // Imported entries are looked up by name among the match's imports. The first
                // import whose ImportName equals the entry name wins, so later duplicates are
                // ignored.
                if (contextEntryDefinition.Imported)
                {
                    // We can't import anything if no data has been send to the interpreter.
                    if (contextMatch == null)
                        continue;

                    // Get context item which should be imported.
                    var importData = contextMatch.Imports.FirstOrDefault(import => import.ImportName == contextEntryDefinition.Name);

                    // Check whether import data was found
                    if (importData != null)
                    {
                        // Import context item
                        item = _contextItemImporter.Import(formState, contextEntryDefinition.Item, importData.ContextItem);

                        // Store import source to inform context about it.
                        importSourceItem = importData.ContextItem;
                    }
                }
                else
                {
                    // Create context item
                    item = _contextItemFactory.CreateContextItem(contextEntryDefinition.Item);
                }

                // An imported entry whose import was not found is still added, with a null item
                // and a null import source. Only a null context match skips the entry entirely.
                contextEntries.Add(new ContextEntry(contextEntryDefinition.Name, item, contextEntryDefinition.Primary, importSourceItem));
            }

            return CreateContext(contextEntries);
        }

        public IContext CreateContext(params ContextEntry[] contextEntries) => CreateContext(contextEntries.AsEnumerable());

        public IContext CreateContext(IEnumerable<ContextEntry> contextEntries) =>
            new Context(_objectTypeDefinitionRepository, _permissionOwnerRepository, _queryFilterFactory, contextEntries);

        /// <summary>
        /// Calls the params overload with an empty array, so the context is built from no entries.
        /// </summary>
        public IContext CreateEmptyContext() => CreateContext();
    }
}
