/*
 * Builds the navigation request that opens record selection for picking a parent. Without both a
 * parent type and a link description, it requests a plain selection over the search type, filtered
 * by the description's Query if one is set. Otherwise it builds a link mass-data context item for
 * records linked to the given parent and requests a selection over that item. Both paths pass the
 * title, an empty string and the dismissal handler through to the record selection factory.
 */
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents.Search
{
    public class ParentSearchNavigationFactory : IParentSearchNavigationFactory
    {
        private readonly IContextItemFactory _contextItemFactory;
        private readonly IRecordSelectionNavigationFactory _recordSelectionNavigationFactory;
        private readonly IDataObjectRepository _dataObjectRepository;

        public ParentSearchNavigationFactory(
            IContextItemFactory contextItemFactory,
            IRecordSelectionNavigationFactory recordSelectionNavigationFactory,
            IDataObjectRepository dataObjectRepository
            )
        {
            _contextItemFactory = contextItemFactory;
            _recordSelectionNavigationFactory = recordSelectionNavigationFactory;
            _dataObjectRepository = dataObjectRepository;
        }

        public NavigationRequest CreateNavigationRequest(IFormViewModel sourceForm, ParentSearchDescription parentSearchDescription,
            string title, FormEventHandler<FormDismissedEvent> finishedEventHandler)
        {
            // A linked search needs both the parent type and the link description; when either is
            // missing, ParentGuid is not used and Query is the only filter.
            if (parentSearchDescription.ParentObjectType == null ||
                parentSearchDescription.ParentLinkQueryDescription == null)
            {
                return _recordSelectionNavigationFactory.CreateNavigationRequest(sourceForm,
                    parentSearchDescription.SearchObjectType, parentSearchDescription.Query, title,
                    true, string.Empty, finishedEventHandler);
            }
            var records = CreateLinkedRecordsContextItem(parentSearchDescription);
            return _recordSelectionNavigationFactory.CreateNavigationRequest(sourceForm,
                records, title, string.Empty, finishedEventHandler);
        }

        /// <summary>
        /// Sets the item up in three steps: create it from a definition naming the search type as
        /// target and the parent type as source, give it the parent as its data source, then give
        /// it the link query.
        /// </summary>
        private LinkMassDataContextItem CreateLinkedRecordsContextItem(ParentSearchDescription parentSearchDescription)
        {
            var definition = new LinkMassDataContextItemDefinition()
            {
                TargetObjectType = parentSearchDescription.SearchObjectType,
                SourceObjectType = parentSearchDescription.ParentObjectType,
            };

            // The query is added to the definition only when one is given, so a linked search can
            // be narrowed further by it.
            if (parentSearchDescription.Query != null)
            {
                definition.Query = new ContextItemQueryDefinition(parentSearchDescription.Query);
            }
            
            var contextItem = _contextItemFactory.CreateContextItem<LinkMassDataContextItem>(definition);

            // The parent is referenced by type and guid and loaded through the repository on
            // demand. That load passes WithTagAsRecentlyUsed(false), so fetching the parent for
            // this search does not tag it as recently used.
            var parent = new CoreDataObjectReference(
                (objectType, guid) => _dataObjectRepository.GetAsync(objectType, guid, new DataLoadingOptions().WithTagAsRecentlyUsed(false)),
                parentSearchDescription.ParentObjectType,
                parentSearchDescription.ParentGuid
            );
            
            contextItem.InitializeDataObjectSource(parent);
            
            contextItem.InitializeLinkQuery(parentSearchDescription.ParentLinkQueryDescription);

            
            return contextItem;
        }

       
    }
}
