/*
 * Builds the runtime context for a form from its context definition. Each defined item is either
 * created fresh by the item factory or, when marked imported, taken from the matching export of a
 * context transition and possibly converted to the kind the form expects. An item that ends up
 * null is recorded as unsatisfied under its resolved type instead of being added. The
 * permission-owner repository and query-filter factory are only passed on to each new
 * Framework.Context.Context, and that new context is handed as the parent to every item creation
 * before the item is added to it.
 */
using System.Linq;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data.QueryFilter;
using DorvaLin.Core.Framework.Metadata.PermissionOwner;
using DorvaLin.Core.Storage.Common;

namespace DorvaLin.Core.DSL.ViewModel.Context
{
    public class ContextFactory : IContextFactory
    {
        private readonly IContextItemFactory _contextItemFactory;
        private readonly IContextItemTypeResolver _contextItemTypeResolver;
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;
        private readonly IQueryFilterFactory _queryFilterFactory;

        public ContextFactory(IContextItemFactory contextItemFactory, IContextItemTypeResolver contextItemTypeResolver,
            IPermissionOwnerRepository permissionOwnerRepository, IQueryFilterFactory queryFilterFactory)
        {
            _contextItemFactory = contextItemFactory;
            _contextItemTypeResolver = contextItemTypeResolver;
            _permissionOwnerRepository = permissionOwnerRepository;
            _queryFilterFactory = queryFilterFactory;
        }

        /// <summary>
        /// Returns a context even when the form has no context definition, so callers never receive
        /// null; in that case it is empty, just like CreateEmptyContext.
        /// </summary>
        public IContext CreateContext(FormDefinition formDefinition, FormState formState,
            ContextTransitionMatch contextTransitionMatch)
        {
            var result = new Framework.Context.Context(_permissionOwnerRepository, _queryFilterFactory);

            ContextDefinition contextDefinition = formDefinition.Context;
            if (contextDefinition == null)
                return result;
            foreach (ContextItemDefinition contextItemDefinition in contextDefinition.Items)
            {
                IContextItem contextItem = null;
                if (contextItemDefinition.Imported)
                {
                    // Without a transition match an imported item is skipped entirely: it is
                    // neither added nor recorded as unsatisfied.
                    if (contextTransitionMatch == null)
                        continue;

                    // Imports are matched by import name against the item definition name, and
                    // with duplicate names the first match wins. No match leaves contextItem null,
                    // so the item becomes unsatisfied below.
                    ContextItemImport import =
                        contextTransitionMatch.Imports.FirstOrDefault(
                            i => i.ImportName == contextItemDefinition.Name);
                    if (import != null)
                        contextItem = CreateImportedContextItem(formDefinition.InAppId, formState, result, contextItemDefinition, import.ContextItem);
                }
                else
                    contextItem = _contextItemFactory.CreateContextItem(formDefinition.InAppId, result,
                        contextItemDefinition);

                if (contextItem != null)
                    result.AddContextItem(contextItemDefinition.Name, contextItem, contextItemDefinition.Primary);
                else
                {
                    // A null item, from a missing import or a factory that returned null, is
                    // recorded as unsatisfied only if the resolver yields a type; otherwise the
                    // definition leaves no trace in the context.
                    System.Type contextItemType = _contextItemTypeResolver.ResolveType(contextItemDefinition);
                    if (contextItemType != null)
                        result.AddUnsatisfiedContextItem(contextItemDefinition.Name, contextItemType);
                }
            }

            return result;
        }

        public IContext CreateEmptyContext()
        {
            return new Framework.Context.Context(_permissionOwnerRepository, _queryFilterFactory);
        }

        /// <summary>
        /// Adapts an exported item to the imported definition. The three checks run in order, and
        /// the first matching pair of definition kind and exported item kind decides. Any other
        /// pair, including a DossierMassDataContextItem exported to a dossier definition, returns
        /// the exported instance itself, so both contexts then refer to the same item.
        /// </summary>
        private IContextItem CreateImportedContextItem(string inAppId, FormState formState, IContext parentContext, ContextItemDefinition importedContextItemDefinition,
            IContextItem exportedContextItem)
        {
            if (importedContextItemDefinition is DataObjectContextItemDefinition && exportedContextItem is MassDataContextItem)
                return ExtractDataObjectContextItemFromMassDataSelectedDataObject(inAppId, formState, parentContext, importedContextItemDefinition, exportedContextItem);
            
            if (importedContextItemDefinition is DossierMassDataContextItemDefinition && exportedContextItem is DataObjectContextItem)
                return ExtractDossierContextItemWithSourceAsDataObjectContextItem(inAppId, parentContext, importedContextItemDefinition, exportedContextItem);
            
            if (importedContextItemDefinition is DossierMassDataContextItemDefinition && exportedContextItem is MassDataContextItem && !(exportedContextItem is DossierMassDataContextItem))
                return ExtractDossierContextItemFromMassDataSelectedDataObjectAsSource(inAppId, parentContext, importedContextItemDefinition, exportedContextItem);

            return exportedContextItem;
        }

        /// <summary>
        /// Turns the selected object of an exported mass-data item into a single data-object item.
        /// The object type comes from the definition, or from the selected object when the
        /// definition's is null, and the identity comes from the selected object's GGUID. The flag
        /// passed is true only when the form is in Edit state.
        /// </summary>
        private IContextItem ExtractDataObjectContextItemFromMassDataSelectedDataObject(string inAppId, FormState formState, IContext parentContext, ContextItemDefinition importedContextItemDefinition, IContextItem exportedContextItem)
        {
            var dataObjectDefinition = (DataObjectContextItemDefinition) importedContextItemDefinition;
            ICoreDataObject selectedDataObject = ((MassDataContextItem)exportedContextItem).SelectedDataObject;
            DataObjectContextItem contextItem = _contextItemFactory.CreateContextItem<DataObjectContextItem>(inAppId,
                parentContext, importedContextItemDefinition, exportedContextItem);
            contextItem.InitializeFromObjectTypeAndGuid(dataObjectDefinition.ObjectType ?? ((MassDataContextItem)exportedContextItem).SelectedDataObject.ObjectType , selectedDataObject.GGUID, formState == FormState.Edit);
            return contextItem;
        }

        /// <summary>
        /// Creates a dossier item and registers it on the exported data-object item through
        /// SetSourceForTargetContextItem; the variable named definition holds that exported item.
        /// </summary>
        private  IContextItem ExtractDossierContextItemWithSourceAsDataObjectContextItem(string inAppId, IContext parentContext, ContextItemDefinition importedContextItemDefinition,
            IContextItem exportedContextItem)
        {
            var definition = (DataObjectContextItem) exportedContextItem;
            var dossierMassDataContextItem = _contextItemFactory.CreateContextItem<DossierMassDataContextItem>(inAppId, parentContext,
                importedContextItemDefinition, exportedContextItem);
            definition.SetSourceForTargetContextItem(dossierMassDataContextItem);
            return dossierMassDataContextItem;
        }

        /// <summary>
        /// Works like the dossier variant above, but the exported mass-data item registers the new
        /// dossier item through SetSelectedSourceForTargetContextItem.
        /// </summary>
        private IContextItem ExtractDossierContextItemFromMassDataSelectedDataObjectAsSource(string inAppId, IContext parentContext,
            ContextItemDefinition importedContextItemDefinition, IContextItem exportedContextItem)
        {
            var context = (MassDataContextItem) exportedContextItem;
            var dossierMassDataContextItem = _contextItemFactory.CreateContextItem<DossierMassDataContextItem>(inAppId, parentContext,
                importedContextItemDefinition, exportedContextItem);
            context.SetSelectedSourceForTargetContextItem(dossierMassDataContextItem);
            return dossierMassDataContextItem;
        }
    }
}
