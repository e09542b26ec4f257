/*
 * Builds the list of object-type filters for a mass-data context item and keeps the item
 * selections and the select-all state in step. ApplyContext creates one item per available object
 * type, drops items without a caption and sorts the rest by caption. Then, on the main thread, it
 * adds them and sets their first selection from the context item's current filter. Each item's tap
 * returns through OnFilterSelectedCommand, which toggles that item and refreshes IsAllSelected,
 * while the select-all command flips every item together. OnUnload detaches the collection handler
 * attached in the constructor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Resource;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.FilterSelector
{
    public sealed class ObjectTypeFilterSelectorViewModel : WidgetViewModel
        {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
            private readonly IIconNameRepository _iconNameRepository;
            private readonly IMainThreadDispatcher _mainThreadDispatcher;
            private readonly IMassDataContextItemWithObjectTypeFilter _filterableContextItem;

        public ObservableCollection<ObjectTypeFilterSelectorItemViewModel> FilterItems { get; } = new ObservableCollection<ObjectTypeFilterSelectorItemViewModel>();

            public ObjectTypeFilterSelectorViewModel(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IIconNameRepository iconNameRepository, IMainThreadDispatcher mainThreadDispatcher, IMassDataContextItemWithObjectTypeFilter filterableContextItem)
            {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _iconNameRepository = iconNameRepository;
                _mainThreadDispatcher = mainThreadDispatcher;
                _filterableContextItem = filterableContextItem;

            FilterItems.CollectionChanged += FilterItemsChanged;
            }

        private void FilterItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsAllSelected = FilterItems.All(filter => filter.IsSelected);
        }

            public override async Task ApplyContext(IContext context)
            {
                await base.ApplyContext(context);

            // The query is lazy, so items are created only when AddRange enumerates it inside the
            // dispatched action.
            var filterItems = _filterableContextItem.AvailableFilterObjectTypes.Select(CreateFilterItem).Where(filter => filter.Caption != null).OrderBy(filter => filter.Caption);

                _mainThreadDispatcher.Invoke(() =>
                {
                    FilterItems.AddRange(filterItems);
                    OnPropertyChanged(nameof(IsAllSelected));

                    SetInitialFilterSelection();
                });
            }

        private ObjectTypeFilterSelectorItemViewModel CreateFilterItem(ObjectType objectType)
            {
            return new ObjectTypeFilterSelectorItemViewModel(objectType, _objectTypeDefinitionRepository, _iconNameRepository, _mainThreadDispatcher, OnFilterSelectedCommand);
                }

        /// <summary>
        /// A valid filter selects exactly the items whose type names appear in the filtered set,
        /// matched by name through a hash set; an invalid filter selects everything. For example,
        /// filtered types A and C over items A, B and C select A and C only.
        /// </summary>
        private void SetInitialFilterSelection()
            {
            if (_filterableContextItem.ObjectTypeFilterValid)
            {
                var filteredObjectTypeNames = new HashSet<ObjectTypeName>(_filterableContextItem.FilteredObjectTypes.Select(objectType => objectType.Name));
                foreach (var filter in FilterItems)
                {
                    filter.IsSelected = filteredObjectTypeNames.Contains(filter.ObjectType.Name);
                }
            }
            else
            {
                SetSelectionForAllTo(true);
        }
        }

        /// <summary>
        /// The getter is computed from the items on each read, and the setter writes the value to
        /// every item. With no items, All returns true.
        /// </summary>
        public bool IsAllSelected
            {
            get { return FilterItems.All(filter => filter.IsSelected); }
            set { SetSelectionForAllTo(value); }
            }

        private void SetSelectionForAllTo(bool value)
            {
            // Wrapping the loop in the dispatcher keeps the bulk update and its single
            // IsAllSelected notification on the main thread.
            _mainThreadDispatcher.Invoke(() =>
            {
                FilterItems.ForEach(filter => { filter.IsSelected = value; });
                OnPropertyChanged(nameof(IsAllSelected));
            });
        }

                    public string SelectAllCaption => Strings.DossierSelectAll;

            public ICommand OnFilterSelectedCommand => new SimpleCommand<ObjectTypeFilterSelectorItemViewModel>(FilterSelected);

        public ICommand SelectAllCommand => new SimpleCommand<ObjectTypeFilterSelectorItemViewModel>(SelectAll);

        /// <summary>
        /// If every item is selected, this clears them all; otherwise it selects them all.
        /// </summary>
        private void SelectAll(ObjectTypeFilterSelectorItemViewModel filterItem)
        {
            SetSelectionForAllTo(!IsAllSelected);
        }

        /// <summary>
        /// Toggles the tapped item, then raises IsAllSelected so a select-all control shows the new
        /// state.
        /// </summary>
        private void FilterSelected(ObjectTypeFilterSelectorItemViewModel filterItem)
        {
            filterItem.IsSelected = !filterItem.IsSelected;

            OnPropertyChanged(nameof(IsAllSelected));
        }

        public override void OnUnload()
        {
            FilterItems.CollectionChanged -= FilterItemsChanged;
        }
    }
}
