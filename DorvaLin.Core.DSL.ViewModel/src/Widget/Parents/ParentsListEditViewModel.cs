/*
 * An edit-mode parents list. ApplyContext fills the allowed and mandatory parent-type sets from
 * the primary item's type definition and may hook an implicit linking field before the base
 * handling runs. AddItems rebuilds the rows so there is one per allowed type: the existing linked
 * row, or an empty placeholder. Selecting a row, removing a link and an implicit field change all
 * edit a mutable copy from PrimaryLinkParents.AsMutable() and then hand it to ApplyParentsAsync.
 * OnUnload unhooks the implicit field handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.PrimaryLink;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base;
using LorleRix.Backend.Interface.Http.Exception;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
    public class ParentsListEditViewModel : ParentsListViewModelBase
    {
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IContextFactory _contextFactory;
        private readonly IFeatureSet _featureSet;

        private static readonly VelreRa.Logging.ILogger Logger = VelreRa.Logging.LogManager.Get<ParentsListEditViewModel>();

        private ParentsPopupViewModel _parentsPopupViewModel;
        private IContextItemWithDataObject _dataObjectContextItem;
        private PopupViewModel _popupViewModel;

        /// <summary>
        /// Maps an object type to a field whose value is loaded as an address GUID; with this
        /// single entry, only GWOPPORTUNITY records get implicit linking, through ACCOUNTGUID.
        /// </summary>
        private readonly IDictionary<ObjectTypeName, FieldName> _implicitLinkFieldsMapping = new Dictionary<ObjectTypeName, FieldName>
        {
            { (ObjectTypeName)"GWOPPORTUNITY", (FieldName)"ACCOUNTGUID" },
        };

	    /// <summary>
	    /// Kept so that OnUnload can detach the ValueChanged handler from the same field it was
	    /// attached to.
	    /// </summary>
	    private ICoreField _implicitPrimaryLinkedField;
        /// <summary>
        /// Allowed parent types; AddExtraLines emits one row per entry in this set's enumeration
        /// order.
        /// </summary>
        private readonly HashSet<ObjectTypeName> _parentTypes = new HashSet<ObjectTypeName>();
        private readonly HashSet<ObjectTypeName> _mandatoryParentTypes = new HashSet<ObjectTypeName>();

	    public ParentsListEditViewModel(IMainThreadDispatcher mainThreadDispatcher, IParentsListItemViewModelFactory itemViewModelFactory, IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IDataObjectRepository dataObjectRepository, IContextFactory contextFactory, IFeatureSet featureSet)
            : base(mainThreadDispatcher, itemViewModelFactory, objectTypeDefinitionRepository)
        {
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
            _dataObjectRepository = dataObjectRepository;
            _contextFactory = contextFactory;
            _featureSet = featureSet;
        }

        public override async Task ApplyContext(IContext context)
        {
            try
            {
                // When the primary item is not an IContextItemWithDataObject, nothing here changes
                // and only the base handling below runs.
                _dataObjectContextItem = context.Primary as IContextItemWithDataObject;

                if (_dataObjectContextItem != null)
                {
                    var dataObjectObjectTypeDefinition = ObjectTypeDefinitionRepository.ResolveByObjectType(_dataObjectContextItem.ObjectType);
                    // Both sets are refilled for each context, so applying a context again
                    // replaces the types.
                    _parentTypes.Clear();
                    _mandatoryParentTypes.Clear();
                    _parentTypes.AddRange(dataObjectObjectTypeDefinition.PrimaryLinkParenTypeNames);
                    _mandatoryParentTypes.AddRange(dataObjectObjectTypeDefinition.MandatoryPrimaryLinkParenTypeNames);

                    if (_dataObjectContextItem.DataObject != null)
                    {
                        // A context item without a loaded data object gets no implicit linking
                        // handler.
                        AddImplicitPrimaryLinkingHandler(_dataObjectContextItem.DataObject);
                    }
                }
            }
            catch (InvalidContextItemException)
            {
                // Only logged; the base handling below still runs because it sits outside the try.
                Logger.Error("Widget is attached to an invalid context item.");
            }

            await base.ApplyContext(context);
        }

        private void AddImplicitPrimaryLinkingHandler(ICoreDataObject coreDataObject)
        {
            // Types without a mapping entry get no handler.
            if (!_implicitLinkFieldsMapping.ContainsKey(coreDataObject.ObjectTypeName))
            {
                return;
            }

            FieldName fieldName = _implicitLinkFieldsMapping[coreDataObject.ObjectTypeName];

            _implicitPrimaryLinkedField = coreDataObject[fieldName];
            _implicitPrimaryLinkedField.ValueChanged += OnImplicitPrimaryLinkingFieldValueChange;
        }

        private void OnImplicitPrimaryLinkingFieldValueChange(object sender, ValueChangedEventArgs eventArgs)
        {
            // The event handler is synchronous, so the async work is started here and not awaited.
            OnImplicitPrimaryLinkingFieldValueChangeAsync().Forget();
        }

        private async Task OnImplicitPrimaryLinkingFieldValueChangeAsync()
        {
            // Acts only when parents are loaded and none exist yet, so the implicit field can set
            // a first parent but never replaces an existing one.
            if (PrimaryLinkParents == null || PrimaryLinkParents.Any() || _implicitPrimaryLinkedField == null)
            {
                return;
            }

            var guidValue = _implicitPrimaryLinkedField.GetValue<String>();
            // A cleared or blank field value leaves the parents unchanged.
            if (string.IsNullOrWhiteSpace(guidValue))
            {
                return;
            }

            ObjectType addressObjectType;
            // Without an address type in the definitions there is nothing to load, so the change
            // is ignored.
            if (!ObjectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out addressObjectType))
            {
                return;
            }

            var address = await _dataObjectRepository.GetAsync(addressObjectType, guidValue, null);
            // Changes go to a mutable copy; if ChangeParentAsync throws the modification
            // exception, ApplyParentsAsync is skipped and the error is logged.
            var mutableParents = PrimaryLinkParents.AsMutable();

            try
            {
                await mutableParents.ChangeParentAsync(address);
                await ApplyParentsAsync(mutableParents);
            }
            catch (InvalidPrimaryLinkParentModificationException exception)
            {
                Logger.Error("Cannot change primary link parent.", exception);
            }
        }

        protected override void AddItems(ObservableCollection<ParentsListItemViewModelBase> items, ICorePrimaryLinkParents primaryLinkParents)
        {
            base.AddItems(items, primaryLinkParents);

            // The base adds rows for the linked parents first; AddExtraLines then reorders them
            // and fills the gaps from those rows.
            AddExtraLines(items);
        }

        private void AddExtraLines(ObservableCollection<ParentsListItemViewModelBase> wrappedItems)
        {
            // Built apart from wrappedItems because wrappedItems is read inside the loop and only
            // cleared afterwards. With types {ADDRESS, PROJECT} and only a PROJECT link, the
            // result is an ADDRESS placeholder plus the existing PROJECT row. Linked rows whose
            // type is not in _parentTypes are dropped, as is any row after the first of each type.
            var tempItems = new ObservableCollection<ParentsListItemViewModelBase>();

            foreach (var parentObjectTypeName in _parentTypes)
            {
                // A placeholder is mandatory only if its type is listed as mandatory and the
                // MandatoryPrimaryLinks feature is available.
                var isMandatory = _mandatoryParentTypes.Contains(parentObjectTypeName) && _featureSet.MandatoryPrimaryLinks.IsAvailable;
                ParentsListItemViewModelBase item = wrappedItems.FirstOrDefault(model => model.ObjectTypeName.Equals(parentObjectTypeName));
                ObjectType parentObjecType;
                // A type the repository cannot resolve gets no row, even if a linked row for it
                // exists.
                if (ObjectTypeDefinitionRepository.TryGetObjectType(parentObjectTypeName, out parentObjecType))
                {
                    tempItems.Add(item ?? ItemViewModelFactory.CreateItemViewModel(parentObjecType, isMandatory));
                }
            }

            wrappedItems.Clear();
            wrappedItems.AddRange(tempItems);
        }

        protected override Task ParentSelected(ParentsListItemViewModelBase selectedItem)
        {
            // Null or disabled rows open nothing; Task.FromResult(0) returns an already completed
            // task.
            if (selectedItem == null || !selectedItem.IsEnabled)
            {
                return Task.FromResult(0);
            }

            ObjectType objectType;
            if (!ObjectTypeDefinitionRepository.TryGetObjectType(selectedItem.ObjectTypeName, out objectType))
            {
                return Task.FromResult(0);
            }

            var parentsPopupContext = _contextFactory.CreateEmptyContext();
            // The popup gets a fresh context that carries the current data object item under the
            // key "do".
            parentsPopupContext.AddContextItem("do", _dataObjectContextItem, true);

            // A new popup view model is made per selection and stored, so
            // SaveParentPopupSelectorResultAsync can read its edited parents later.
            _parentsPopupViewModel = IOC.Construct<ParentsPopupViewModel>();
            _parentsPopupViewModel.ObjectType = objectType;
            // The popup edits a copy; this widget's parents change only after OnItemSelected fires
            // and the copy is applied.
            _parentsPopupViewModel.PrimaryLinkParents = PrimaryLinkParents.AsMutable();
            _parentsPopupViewModel.OnItemSelected = SaveParentPopupSelectorResult;

            _popupViewModel = _popupViewModelFactory.CreateFromWidget(_parentsPopupViewModel, null, Strings.ParentsWidgetDialogTitle, new[] { new PopupCloseButtonViewModel() }, parentsPopupContext, Colors.FormRecordBackground);
            _popupViewModel.BackgroundColor = Colors.FormRecordBackground;
            _popupViewModel.AutoHeight = false;
            _popupViewModel.AutoWidth = false;

            _windowManager.ShowPopup(_popupViewModel);
            return Task.FromResult(0);
        }

        private void SaveParentPopupSelectorResult()
        {
            SaveParentPopupSelectorResultAsync().Forget();
        }

        private async Task SaveParentPopupSelectorResultAsync()
        {
            // Applies the popup's edited copy; the popup is closed only after the apply completes.
            await ApplyParentsAsync(_parentsPopupViewModel.PrimaryLinkParents);
            _popupViewModel?.Close();
        }

        internal override async Task RemoveLinkAsync(ICorePrimaryLinkParent primaryLinkParentToRemove)
        {
            // Removal works on a copy; if RemoveParent throws the modification exception, it is
            // logged and ApplyParentsAsync is not called.
            var mutablePrimaryLinkParents = PrimaryLinkParents.AsMutable();

            try
            {
                mutablePrimaryLinkParents.RemoveParent(primaryLinkParentToRemove);

                await ApplyParentsAsync(mutablePrimaryLinkParents);
            }
            catch (InvalidPrimaryLinkParentModificationException exception)
            {
                Logger.Error("Cannot remove primary link parent.", exception);
            }
        }

        public override void OnUnload()
        {
            if (_implicitPrimaryLinkedField != null)
            {
                // Detaches the handler so that later field changes on the data object no longer
                // start implicit linking through this view model.
                _implicitPrimaryLinkedField.ValueChanged -= OnImplicitPrimaryLinkingFieldValueChange;
            }
            base.OnUnload();
        }
    }
}
