/*
 * Builds a popup for choosing the primary link parent of an object, and picks one of two layouts
 * when its context is applied. The existing parents may include one whose type comes before the
 * object's own type in the ordered list of parent types of the primary item's type. If so, the
 * popup shows a search field and a list of ObjectType objects linked to the last such parent.
 * Otherwise it shows a search field over all objects of the type, a search result list and a
 * last-used list. Each layout registers the mass-data context items its lists read from, matched
 * by names built from the type name and fixed postfixes, and a selection in any list changes the
 * parent through PrimaryLinkParents and then calls OnItemSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.SearchField;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Widget.SearchField;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.PrimaryLink;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using LorleRix.Backend.Interface.Linking;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
    public class ParentsPopupViewModel : CompositeWidgetViewModel
    {
        /// <summary>
        /// Each postfix is appended to ObjectType.Name to name a widget or context item. For a type
        /// named Room, the search list is "RoomsearchList" and reads from the context item
        /// "RoomsearchMD", so a list definition and the item it reads must use matching postfixes.
        /// </summary>
        private const string SEARCH_LIST_WIDGET_NAME_POSTFIX = "searchList";
        private const string LAST_USED_LIST_WIDGET_NAME_POSTFIX = "lastUsedList";
        private const string SIBLINGS_LIST_WIDGET_NAME_POSTFIX = "siblingsList";
        private const string SEARCH_LIST_CONTEXT_ITEM_NAME_POSTFIX = "searchMD";
        private const string LAST_USED_LIST_CONTEXT_ITEM_NAME_POSTFIX = "lastUsedMD";
        private const string SIBLINGS_LIST_CONTEXT_ITEM_NAME_POSTFIX = "siblingsMD";
        private const string SEARCH_FIELD_WIDGET_NAME_POSTFIX = "searchField";
        private const string SIBLINGS_FIELD_WIDGET_NAME_POSTFIX = "siblingsSearchField";

        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IWidgetViewModelFactory _widgetViewModelFactory;
        private readonly IContextItemFactory _contextItemFactory;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IBackendLinkHandler _backendLinkHandler;

        /// <summary>
        /// Ordered parent type names of the primary context item's type, filled at the start of
        /// ApplyContext; GetLastAncestor reads it, so it must be set before that call.
        /// </summary>
        private List<ObjectTypeName> _primaryLinkParentTypeNames;

        /// <summary>
        /// Created with a placeholder definition in AddLinkMassDataContextItem and later
        /// re-initialized in place by RefreshLinkMassDataContextItem, so the instance registered in
        /// the context is the one that gets loaded.
        /// </summary>
        private LinkMassDataContextItem _siblingsMassDataContextItem;

        private ParentsSelectorListViewModel _searchListViewModel;
        private ParentsSelectorListViewModel _lastUsedListViewModel;
        private ParentsSelectorListViewModel _siblingsListViewModel;

        private SearchFieldViewModel _siblingsSearchFieldViewModel;
        private SearchFieldViewModel _searchFieldViewModel;

        private static readonly VelreRa.Logging.ILogger Logger = VelreRa.Logging.LogManager.Get<ParentsPopupViewModel>();

        /// <summary>
        /// Set by the caller before ApplyContext; its name prefixes every widget and context item
        /// name, and it is the target type of the sibling link.
        /// </summary>
        public ObjectType ObjectType { private get; set; }

        /// <summary>
        /// Read in ApplyContext to find an existing ancestor and changed through ChangeParentAsync
        /// when an item is picked, so it must be set before ApplyContext.
        /// </summary>
        public IMutableCorePrimaryLinkParents PrimaryLinkParents { get; set; }

        /// <summary>
        /// Invoked without a null check after a successful parent change, so it must be set before
        /// any list selection happens.
        /// </summary>
        public Action OnItemSelected { get; set; }

        public ParentsPopupViewModel(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IWidgetViewModelFactory widgetViewModelFactory,
            IContextItemFactory contextItemFactory,
            IDataObjectRepository dataObjectRepository,
            IBackendLinkHandler backendLinkHandler)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _widgetViewModelFactory = widgetViewModelFactory;
            _contextItemFactory = contextItemFactory;
            _dataObjectRepository = dataObjectRepository;
            _backendLinkHandler = backendLinkHandler;

            // Keeps the popup shown even when no child is visible, for example when the last-used
            // list is empty and hides itself.
            VisibleWhenNoVisibleChildrenPresented = true;
        }

        public override async Task ApplyContext(IContext context)
        {
            // The primary item is cast directly, so a context whose primary item is not a
            // DataObjectContextItem throws here.
            DataObjectContextItem primaryMassDataContextItem = (DataObjectContextItem)context.Primary;
            // Parent type names come from the primary item's type, not from ObjectType, and they
            // must be in place before GetLastAncestor on the next line reads them.
            _primaryLinkParentTypeNames = _objectTypeDefinitionRepository.ResolveByObjectType(primaryMassDataContextItem.ObjectType).PrimaryLinkParenTypeNames.ToList();

            ICorePrimaryLinkParent lastAncestorOrNull = GetLastAncestor(PrimaryLinkParents, ObjectType.Name);
            if (lastAncestorOrNull != null)
            {
                // A found ancestor came from this list, so the list is not empty and First has an
                // element. The item is registered under its final name with a placeholder
                // definition, so the siblings list can name it as its data source before the real
                // link is known.
                AddLinkMassDataContextItem(context, _primaryLinkParentTypeNames.First());
                ShowFilteredList(context);

                // Swaps the placeholder for a definition built for the ancestor's own type and
                // loads the objects linked to that ancestor instance; this happens after the
                // siblings widgets are added.
                await RefreshLinkMassDataContextItem(lastAncestorOrNull.ObjectType.Name, lastAncestorOrNull.Guid);
            }
            else
            {
                // Both items are registered before ShowLastUsedList creates the lists that name
                // them as data sources.
                AddDataObjectMassDataContextItem(context, ObjectType, OwnerForm, _contextItemFactory);
                AddLastUsedMassDataContextItem(context, ObjectType, OwnerForm, _contextItemFactory);

                ShowLastUsedList(context);
            }

            // Runs after either branch, once the child widgets of the chosen layout have been
            // added.
            await base.ApplyContext(context);
        }

        private void ShowFilteredList(IContext context)
        {
            _siblingsSearchFieldViewModel = CreateSearchAmongPrimaryChildrenSearchFieldViewModel(context, ObjectType, OwnerForm, _widgetViewModelFactory);
            _siblingsListViewModel = CreatePrimaryChildrenListViewModel(context);

            AddChildWidget(_siblingsSearchFieldViewModel, _siblingsSearchFieldViewModel.BaseDefinition, OwnerForm);
            AddChildWidget(_siblingsListViewModel, _siblingsListViewModel.BaseDefinition, OwnerForm);
        }

        private void ShowLastUsedList(IContext context)
        {
            // The search field names the search list as its target and the last-used list as a
            // widget to hide, by the same name strings the two list definitions use.
            _searchFieldViewModel = CreateSearchFieldAmongAllWidgetViewModel(context, ObjectType, OwnerForm, _widgetViewModelFactory);
            _lastUsedListViewModel = CreateRecentlyUsedWidgetViewModel(context, ObjectType, OwnerForm, _widgetViewModelFactory);
            _searchListViewModel = CreateSearchAmongAllListViewModel(context, ObjectType, OwnerForm, _widgetViewModelFactory);

            // Children are added as field, search list, last-used list, which differs from the
            // order of creation above.
            AddChildWidget(_searchFieldViewModel, _searchFieldViewModel.BaseDefinition, OwnerForm);
            AddChildWidget(_searchListViewModel, _searchListViewModel.BaseDefinition, OwnerForm);
            AddChildWidget(_lastUsedListViewModel, _lastUsedListViewModel.BaseDefinition, OwnerForm);
        }

        private void AddDataObjectMassDataContextItem(IContext context, ObjectType objectType, IFormViewModel ownerForm, IContextItemFactory contextItemFactory)
        {
            // Named ObjectType name plus "searchMD", the data source name used by
            // CreateSearchAmongAllListViewModel.
            DataObjectMassDataContextItem massDataContextItem = contextItemFactory.CreateContextItem<DataObjectMassDataContextItem>(ownerForm.InAppId,
                                                                                                                              ownerForm.Context,
                                                                                                                              new DataObjectMassDataContextItemDefinition(
                                                                                                                                  $"{objectType.Name}{SEARCH_LIST_CONTEXT_ITEM_NAME_POSTFIX}",
                                                                                                                                  objectType));

            context.AddContextItem(massDataContextItem.Definition.Name, massDataContextItem);
        }

        private void AddLastUsedMassDataContextItem(IContext context, ObjectType objectType, IFormViewModel ownerForm, IContextItemFactory contextItemFactory)
        {
            // Named with the "lastUsedMD" postfix, the data source name used by
            // CreateRecentlyUsedWidgetViewModel.
            LastUsedMassDataContextItem massDataContextItem = contextItemFactory.CreateContextItem<LastUsedMassDataContextItem>(ownerForm.InAppId,
                                                                                                                              ownerForm.Context,
                                                                                                                              new LastUsedMassDataContextItemDefinition(
                                                                                                                                  $"{objectType.Name}{LAST_USED_LIST_CONTEXT_ITEM_NAME_POSTFIX}",
                                                                                                                                  objectType));

            context.AddContextItem(massDataContextItem.Definition.Name, massDataContextItem);
        }

        private void AddLinkMassDataContextItem(IContext context, ObjectTypeName ancestorObjectTypeName)
        {
            // Kept in a field because RefreshLinkMassDataContextItem later re-initializes and
            // loads this same instance.
            _siblingsMassDataContextItem = CreateLinkMassDataContextItem(ancestorObjectTypeName);

            context.AddContextItem(_siblingsMassDataContextItem.Definition.Name, _siblingsMassDataContextItem);
        }

        private SearchFieldViewModel CreateSearchFieldAmongAllWidgetViewModel(IContext context, ObjectType objectType, IFormViewModel ownerForm, IWidgetViewModelFactory widgetViewModelFactory)
        {
            // HideTargetViewerWhenEmpty is true for this field, and the last-used list is named in
            // WidgetsToHide.
            SearchFieldWidgetDefinition widgetDefinition = new SearchFieldWidgetDefinition
            {
                Name = $"{objectType.Name}{SEARCH_FIELD_WIDGET_NAME_POSTFIX}",
                HideTargetViewerWhenEmpty = true,
                TargetViewer = $"{objectType.Name}{SEARCH_LIST_WIDGET_NAME_POSTFIX}",
                WidgetsToHide = new List<string> { $"{objectType.Name}{LAST_USED_LIST_WIDGET_NAME_POSTFIX}" }
            };

            return (SearchFieldViewModel)widgetViewModelFactory.CreateWidgetViewModel(widgetDefinition, ownerForm, context);
        }

        private ParentsSelectorListViewModel CreateRecentlyUsedWidgetViewModel(IContext context, ObjectType objectType, IFormViewModel ownerForm, IWidgetViewModelFactory widgetViewModelFactory)
        {
            ParentsSelectorListDefinition dataObjectListWidgetDefinition = new ParentsSelectorListDefinition
            {
                Name = $"{objectType.Name}{LAST_USED_LIST_WIDGET_NAME_POSTFIX}",
                DataSource = new MassDataContextItemProperty($"{objectType.Name}{LAST_USED_LIST_CONTEXT_ITEM_NAME_POSTFIX}"),
                Caption = (TranslationProperty)Strings.LastUsedCaption
            };

            ParentsSelectorListViewModel viewModel = (ParentsSelectorListViewModel)widgetViewModelFactory.CreateWidgetViewModel(dataObjectListWidgetDefinition, ownerForm, context);
            // Unlike the other lists, this one is set to hide when empty; like every list here, it
            // routes selections to SelectedDataObjectChangeHandler.
            viewModel.SelectedDataObjectChanged += SelectedDataObjectChangeHandler;
            viewModel.HideWhenEmpty = true;

            return viewModel;
        }

        private ParentsSelectorListViewModel CreateSearchAmongAllListViewModel(IContext context, ObjectType objectType, IFormViewModel ownerForm, IWidgetViewModelFactory widgetViewModelFactory)
        {
            ParentsSelectorListDefinition dataObjectListWidgetDefinition = new ParentsSelectorListDefinition
            {
                Name = $"{objectType.Name}{SEARCH_LIST_WIDGET_NAME_POSTFIX}",
                DataSource = new MassDataContextItemProperty($"{objectType.Name}{SEARCH_LIST_CONTEXT_ITEM_NAME_POSTFIX}")
            };

            ParentsSelectorListViewModel viewModel = (ParentsSelectorListViewModel)widgetViewModelFactory.CreateWidgetViewModel(dataObjectListWidgetDefinition, ownerForm, context);
            viewModel.SelectedDataObjectChanged += SelectedDataObjectChangeHandler;

            return viewModel;
        }

        private SearchFieldViewModel CreateSearchAmongPrimaryChildrenSearchFieldViewModel(IContext context, ObjectType objectType, IFormViewModel ownerForm, IWidgetViewModelFactory widgetViewModelFactory)
        {
            // HideTargetViewerWhenEmpty is false here and no other widget is named to hide, unlike
            // the search-among-all field.
            SearchFieldWidgetDefinition widgetDefinition = new SearchFieldWidgetDefinition
            {
                Name = $"{objectType.Name}{SIBLINGS_FIELD_WIDGET_NAME_POSTFIX}",
                HideTargetViewerWhenEmpty = false,
                TargetViewer = $"{objectType.Name}{SIBLINGS_LIST_WIDGET_NAME_POSTFIX}"
            };

            return (SearchFieldViewModel)widgetViewModelFactory.CreateWidgetViewModel(widgetDefinition, ownerForm, context);
        }

        private ParentsSelectorListViewModel CreatePrimaryChildrenListViewModel(IContext context)
        {
            return CreateDataObjectListFilteredByParentsWidgetViewModel(context, ObjectType, OwnerForm, _widgetViewModelFactory);
        }

        /// <summary>
        /// Left-outer-joins the ordered parent type names with the existing parents by type name,
        /// keeps entries before the first one equal to objectTypeName, drops types with no parent
        /// and returns the last parent left. Example: type names [A, B, C, D], objectTypeName C,
        /// and parents of types A and B give (A,a), (B,b), then stop at C, so the result is b. With
        /// only an A parent, (A,a), (B,null) give a. With no matching parent, or objectTypeName
        /// first, the result is null. Several parents of one type each yield an entry, and the last
        /// one wins.
        /// </summary>
        private ICorePrimaryLinkParent GetLastAncestor(IMutableCorePrimaryLinkParents primaryLinkParents, ObjectTypeName objectTypeName)
        {
            return _primaryLinkParentTypeNames.GroupJoin(primaryLinkParents,
                    parentTypeName => parentTypeName,
                    parent => parent.ObjectType.Name,
                    (parentTypeName, temp) => new { parentTypeName, temp })
                .SelectMany(a => a.temp.DefaultIfEmpty(), (a, parentOrNull) => new { a.parentTypeName, parentOrNull })
                .TakeWhile(joined => !joined.parentTypeName.Equals(objectTypeName))
                .Select(joined => joined.parentOrNull)
                .Where(parent => parent != null)
                .LastOrDefault();
        }

        private async Task RefreshLinkMassDataContextItem(ObjectTypeName firstAncestorObjectTypeName, GUID guid)
        {
            // If the backend reports no primary link attribute between ObjectType and this type,
            // the method returns here: the item keeps its placeholder definition and nothing is
            // loaded.
            var newDefinition = CreateLinkMassDataContextItemDefinition(firstAncestorObjectTypeName);
            if (newDefinition == null)
                return;

            // Both definitions are named from ObjectType and the siblings postfix, so the instance
            // keeps the name under which it is registered and which the siblings list reads.
            _siblingsMassDataContextItem.Initialize(OwnerForm.InAppId, OwnerForm.Context, newDefinition);

            // The source is given as a reference holding the ancestor's type and GUID plus a
            // delegate that fetches it from the repository, rather than an object fetched here.
            _siblingsMassDataContextItem.InitializeDataObjectSource(new CoreDataObjectReference(() => _dataObjectRepository.GetAsync(newDefinition.SourceObjectType, guid, null), newDefinition.SourceObjectType, guid));

            await _siblingsMassDataContextItem.LoadAsync();
        }

        private LinkMassDataContextItem CreateLinkMassDataContextItem(ObjectTypeName ancestorObjectTypeName)
        {
            // The placeholder carries the ancestor type but a null link attribute; it lets the
            // item be created and named before the link attribute is looked up.
            LinkMassDataContextItemDefinition contextItemDefinition = CreateDummyLinkMassDataContextItemDefinition(ancestorObjectTypeName);
            return _contextItemFactory.CreateContextItem<LinkMassDataContextItem>(OwnerForm.InAppId, OwnerForm.Context, contextItemDefinition);
        }

        private LinkMassDataContextItemDefinition CreateLinkMassDataContextItemDefinition(ObjectTypeName ancestorObjectTypeName)
        {
            string linkAttribute;
            LinkDirection linkDirection;

            // On success, the definition carries the attribute returned by the backend. On
            // failure, null is returned and RefreshLinkMassDataContextItem stops.
            if (_backendLinkHandler.TryGetPrimaryLinkAttribute(ObjectType.Name, ancestorObjectTypeName, out linkAttribute, out linkDirection))
            {
                return CreateLinkMassDataContextItemDefinition(ancestorObjectTypeName, linkAttribute);
            }

            return null;
        }

        private LinkMassDataContextItemDefinition CreateDummyLinkMassDataContextItemDefinition(ObjectTypeName ancestorObjectTypeName)
        {
            return CreateLinkMassDataContextItemDefinition(ancestorObjectTypeName, null);
        }

        private LinkMassDataContextItemDefinition CreateLinkMassDataContextItemDefinition(ObjectTypeName ancestorObjectTypeName, string linkAttribute)
        {
            ObjectType sharedObjectType;
            _objectTypeDefinitionRepository.TryGetObjectType(ancestorObjectTypeName, out sharedObjectType);

            // The name depends only on ObjectType, so placeholder and real definitions share it;
            // the ancestor type is the source and the popup's type the target.
            LinkMassDataContextItemDefinition contextItemDefinition = new LinkMassDataContextItemDefinition($"{ObjectType.Name}{SIBLINGS_LIST_CONTEXT_ITEM_NAME_POSTFIX}")
            {
                TargetObjectType = ObjectType,
                SourceObjectType = sharedObjectType,
                Attributes = new List<string> { linkAttribute }
            };

            return contextItemDefinition;
        }

        private ParentsSelectorListViewModel CreateDataObjectListFilteredByParentsWidgetViewModel(IContext context, ObjectType objectType, IFormViewModel ownerForm, IWidgetViewModelFactory widgetViewModelFactory)
        {
            // The widget name uses the parameter and the data source uses the ObjectType property;
            // ShowFilteredList passes ObjectType, so both use the same type name.
            ParentsSelectorListDefinition dataObjectListWidgetDefinition = new ParentsSelectorListDefinition
            {
                Name = $"{objectType.Name}{SIBLINGS_LIST_WIDGET_NAME_POSTFIX}",
                DataSource = new MassDataContextItemProperty($"{ObjectType.Name}{SIBLINGS_LIST_CONTEXT_ITEM_NAME_POSTFIX}")
            };

            ParentsSelectorListViewModel viewModel = (ParentsSelectorListViewModel)widgetViewModelFactory.CreateWidgetViewModel(dataObjectListWidgetDefinition, ownerForm, context);
            viewModel.SelectedDataObjectChanged += SelectedDataObjectChangeHandler;

            return viewModel;
        }

        private void SelectedDataObjectChangeHandler(object sender, ICoreDataObject e)
        {
            // The event handler is synchronous, so the asynchronous change is started and not
            // awaited.
            SelectedDataObjectChanged(e).Forget();
        }

        private async Task SelectedDataObjectChanged(ICoreDataObject coreDataObject)
        {
            try
            {
                // OnItemSelected runs only after ChangeParentAsync completes. If ChangeParentAsync
                // throws InvalidPrimaryLinkParentModificationException, the error is logged and
                // OnItemSelected is not called.
                await PrimaryLinkParents.ChangeParentAsync(coreDataObject);

                OnItemSelected();
            }
            catch (InvalidPrimaryLinkParentModificationException exception)
            {
                Logger.Error("Cannot change primary link parent.", exception);
            }
        }
    }
}
