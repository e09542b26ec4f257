/*
 * Shows a record's dependent position objects as one flat list of group and position item view
 * models, together with a total amount and empty-state flags. ApplyContext takes the primary
 * context item's data object, calls the subclass's SetupList and hooks the total-amount and
 * currency fields. Loading then finds the dependent collection for the position object type, loads
 * or reloads it, and asks the helper to build a position tree. The tree's TreeUpdated event
 * rebuilds the items, and OnUnload unhooks every handler and disposes the tree. Subclasses supply
 * the object type name, the total-amount field and the list setup.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Opportunity
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using DorvaLin.Core.Base;
    using DorvaLin.Core.Base.Feature;
    using DorvaLin.Core.Base.Resource.Strings;
    using DorvaLin.Core.DSL.Model;
    using DorvaLin.Core.DSL.Model.Data;
    using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
    using DorvaLin.Core.DSL.ViewModel.Widget.List.Custom;
    using DorvaLin.Core.Framework.Common.Threading;
    using DorvaLin.Core.Framework.Context;
    using DorvaLin.Core.Framework.Context.Item;
    using DorvaLin.Core.Framework.Data;
    using DorvaLin.Core.Framework.Data.DependentObjects;
    using DorvaLin.Core.Framework.Widget.Field;
    using LorleRix.DomainEntity;

    public abstract class PositionListViewModel<T, TTree> : CustomListViewModel<T, PositionBaseItemViewModel>
        where T : DorvaLin.Core.DSL.Model.Widget.Definition.List.IListBaseDefinition, DorvaLin.Core.DSL.Model.Widget.Definition.Abstract.ICaptionedItemDefinition
        where TTree: IPositionTree
    {
        #region fields

        /// <summary>
        /// Its DisplayValue feeds TotalAmountText; it is assigned in ApplyContext from
        /// GetTotalAmount, or set to null when there is no record.
        /// </summary>
        private ICoreField _totalAmountField;
        private ICoreField _currencyField;
        private bool _productSearchVisible;
        private readonly IFieldWidgetViewModelFactory _fieldWidgetViewModelFactory;

        /// <summary>
        /// Stays null until the first successful load; the previous tree is disposed at the start
        /// of each load and on unload.
        /// </summary>
        protected TTree PositionTree;
        protected IPositionHelper<TTree> PositionHelper;
        protected readonly IFeatureSet FeatureSet;
        protected readonly IObjectTypeDefinitionRepository ObjectTypeDefinitionRepository;

        #endregion

        #region properties

        protected abstract ObjectTypeName ObjectTypeName { get; }

        protected ICoreDataObject CoreDataObject { get; private set; }
        protected ICoreDependentObjects DependentObjects { get; private set; }

        /// <summary>
        /// Falls back to an empty string when no total-amount field was found.
        /// </summary>
        public string TotalAmountText => _totalAmountField?.DisplayValue ?? string.Empty;
        /// <summary>
        /// SumVisible and NoPositionLabelVisible are computed from Items, so their change events
        /// are raised again after every refresh.
        /// </summary>
        public bool SumVisible => Items.Any();

        public string NoPositionText => Strings.NoDataRecordsAvailableMessage;
        public virtual bool NoPositionLabelVisible => !Items.Any();

        public ICommand PositionSelectedCommand { get; set; }

        public bool PositionsSelectable => PositionSelectedCommand != null;

        public bool ProductSearchVisible
        {
            get { return _productSearchVisible; }
            protected set
            {
                _productSearchVisible = value;
                OnPropertyChanged("ProductSearchVisible");
            }
        }

        #endregion

        #region constructors

        protected PositionListViewModel(IMainThreadDispatcher mainThreadDispatcher, IDataObjectRepository dataObjectRepository,
            IPositionHelper<TTree> positionHelper, IFeatureSet featureSet, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, 
            IFieldWidgetViewModelFactory fieldWidgetViewModelFactory) : base(mainThreadDispatcher, dataObjectRepository)
        {
            FeatureSet = featureSet;
            ObjectTypeDefinitionRepository = objectTypeDefinitionRepository;
            PositionHelper = positionHelper;
            _fieldWidgetViewModelFactory = fieldWidgetViewModelFactory;
        }

        #endregion

        #region methods

        protected abstract void SetupList();

        /// <summary>
        /// The widget is always visible, even when there are no positions; the empty label covers
        /// that case.
        /// </summary>
        protected override bool GetVisibleState()
        {
            return true;
        }

        protected override async Task LoadAsync()
        {
            // The first load passes false, so the collection is only ensured loaded rather than
            // fetched again; the work runs inside a progress wrapper.
            await ExecuteWithProgressAsync(async () => await LoadAsync(false));
        }

        private async Task LoadAsync(bool reload)
        {
            // Clearing first means that every early return below leaves an empty list.
            Items.Clear();

            if (PositionTree != null)                            
            {
                // The handler is removed before disposing, so the old tree cannot trigger a
                // rebuild from the new collection's items.
                PositionTree.TreeUpdated -= PositionTreeUpdated;
                PositionTree.Dispose();
            }

            ObjectType positionObjectType;
            if (!ObjectTypeDefinitionRepository.TryGetObjectType(ObjectTypeName, out positionObjectType)) return;
            
            ICoreDependentObjects dependentObjects;
            // Without a record, or without a dependent collection of this type on it, the method
            // stops here and nothing is shown.
            if (CoreDataObject == null || !CoreDataObject.DependentObjects.TryGetDependentObjectCollection(positionObjectType, out dependentObjects)) return;                       
                
            DependentObjects = dependentObjects;

            // True only when called from ReloadAsync.
            if (reload)
            {
                await DependentObjects.ReloadAsync();
            }
            else
            {
                await DependentObjects.EnsureLoadedAsync();
            }
            
            await CreatePositionTreeAsync(); 
        }

        private void PositionTreeUpdated(object sender, EventArgs eventArgs)
        {
            RefreshPositionItemViewModels();
        }

        public override async Task ApplyContext(IContext context)
        {
            IContextItemWithDataObject contextItemWithDataObject;
            // When the context has no primary data item, CoreDataObject keeps its value from an
            // earlier call.
            if (context.TryGetPrimary(out contextItemWithDataObject))
            {
                CoreDataObject = contextItemWithDataObject.DataObject;
            }

            // The list is set up once its record is known: whether it is editable depends on it.
            SetupList();
            await base.ApplyContext(context);

            // Both handlers are subscribed on every call, and OnUnload is the only place they are
            // removed. Without a record there is no total amount to read.
            _totalAmountField = CoreDataObject != null ? GetTotalAmount() : null;
            if (_totalAmountField != null) _totalAmountField.ValueChanged += UpdateTotalAmount;

            // Currency changes share the same handler, so they also re-raise TotalAmountText.
            _currencyField = CoreDataObject?[FieldNames.Currency];
            if (_currencyField != null) _currencyField.ValueChanged += UpdateTotalAmount;

            OnPropertyChanged("TotalAmountText");
        }

        /// <summary>
        /// Only re-raises the notification, so the view reads DisplayValue from the field again.
        /// </summary>
        private void UpdateTotalAmount(object sender, ValueChangedEventArgs eventArgs)
        {
            OnPropertyChanged("TotalAmountText");
        }

        public override async Task ReloadAsync()
        {
            // The base reload runs first, and then the dependent collection is reloaded with
            // reload set to true.
            await base.ReloadAsync();
            await ExecuteWithProgressAsync(async () => await LoadAsync(true));
        }

        protected abstract ICoreField GetTotalAmount();

        private async Task CreatePositionTreeAsync()
        {
            // The tree is built from the collection resolved in LoadAsync, so DependentObjects
            // must already be set.
            PositionTree = await PositionHelper.CreatePositionTreeAsync(DependentObjects);
            PositionTree.TreeUpdated += PositionTreeUpdated;

            // Items are built once right away instead of waiting for a tree update.
            RefreshPositionItemViewModels();
        }

        protected void RefreshPositionItemViewModels()
        {
            // Flatten takes one factory for groups and one for positions; both return
            // PositionBaseItemViewModel, so groups and positions end up mixed in a single list.
            var itemViewModels = PositionTree.Flatten<PositionBaseItemViewModel, PositionBaseItemViewModel, PositionBaseItemViewModel>(
                CreateGroup,
                CreatePosition
                );

            SetItemViewModels(itemViewModels);

            // These change events go through the main-thread dispatcher because a refresh can
            // start either from loading or from the tree's event.
            MainThreadDispatcher.Invoke(() =>
            {
                OnPropertyChanged("SumVisible");
                OnPropertyChanged("NoPositionLabelVisible");
            });
        }

        protected virtual PositionBaseItemViewModel CreateGroup(IPositionTreeItem item)
        {
            return new PositionGroupItemViewModel(PositionHelper, item);
        }

        /// <summary>
        /// HasAction is passed on to every position row.
        /// </summary>
        protected virtual PositionBaseItemViewModel CreatePosition(IPositionTreeItem item)
        {
            return new PositionItemViewModel(_fieldWidgetViewModelFactory, PositionHelper, item, HasAction);
        }

        public override void OnUnload()
        {            
            if (_totalAmountField != null)
            {
                _totalAmountField.ValueChanged -= UpdateTotalAmount;
            }

            if (_currencyField != null)
            {
                _currencyField.ValueChanged -= UpdateTotalAmount;
            }

            if (PositionTree != null)
            {
                PositionTree.TreeUpdated -= PositionTreeUpdated;
                PositionTree.Dispose();
                // Resetting the field stops a later load from unsubscribing from and disposing the
                // same tree a second time.
                PositionTree = default(TTree);
            }

            // The base class is unloaded last, after this class has removed its own handlers.
            base.OnUnload();
        }

        #endregion
    }
}
