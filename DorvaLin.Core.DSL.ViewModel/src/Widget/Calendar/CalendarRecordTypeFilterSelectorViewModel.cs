/*
 * Builds one selectable filter item per object type for a calendar view and marks a given subset
 * of them as selected. The constructor resolves both lists of type names through the definition
 * repository, and names it can't resolve are left out. InitializeFilter must run before
 * SetupInitialFilterSelection, because the second only walks the items the first put into
 * FilterItems. Selection changes only through ToggleFilterItem, which flips an item's IsSelected
 * flag; both FilterSelectedCommand and the command handed to each item call it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Calendar;
using DorvaLin.Core.DSL.ViewModel.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FilterSelector;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar
{
    public class CalendarRecordTypeFilterSelectorViewModel : WidgetViewModel
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IIconNameRepository _iconNameRepository;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        public ObservableCollection<ObjectTypeFilterSelectorItemViewModel>  FilterItems { get; set; }

        /// <summary>
        /// Each read of this property returns a new command instance. All of them call the same
        /// ToggleFilterItem.
        /// </summary>
        public ICommand FilterSelectedCommand
        {
            get
            {
                return new SimpleCommand<ObjectTypeFilterSelectorItemViewModel>(ToggleFilterItem);
            }
        }

        public CalendarRecordTypeFilterSelectorViewModel(IEnumerable<ObjectTypeName> filterItemObjectTypeNames,
                                                         IEnumerable<ObjectTypeName> initialFilterItemObjectTypeNames,
                                                         IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                                         IIconNameRepository iconNameRepository,
                                                         IMainThreadDispatcher mainThreadDispatcher)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _iconNameRepository = iconNameRepository;
            _mainThreadDispatcher = mainThreadDispatcher;

            // Order matters: the initial selection can only mark items that already exist, so
            // types in the initial list but not in the full list are never shown or selected.
            InitializeFilter(GetObjectTypes(filterItemObjectTypeNames));
            SetupInitialFilterSelection(GetObjectTypes(initialFilterItemObjectTypeNames));
        }

        private void InitializeFilter(IEnumerable<ObjectType> filterItemObjectTypes)
        {
            FilterItems = new ObservableCollection<ObjectTypeFilterSelectorItemViewModel>();

            foreach (var itemViewModel in filterItemObjectTypes.Select(CreateItemViewModel))
            {
                FilterItems.Add(itemViewModel);
            }
        }

        private ObjectTypeFilterSelectorItemViewModel CreateItemViewModel(ObjectType objectType)
        {
            // Each item gets its own toggle command, so an item can flip its own selection without
            // going through FilterSelectedCommand.
            return new ObjectTypeFilterSelectorItemViewModel(objectType, 
                                                             _objectTypeDefinitionRepository, 
                                                             _iconNameRepository, 
                                                             _mainThreadDispatcher,
                                                             new SimpleCommand<ObjectTypeFilterSelectorItemViewModel>(ToggleFilterItem));
        }

        private void ToggleFilterItem(ObjectTypeFilterSelectorItemViewModel itemViewModel)
        {
            // A plain flip: toggling the same item twice leaves it as it was.
            itemViewModel.IsSelected = !itemViewModel.IsSelected;                
        }

        private void SetupInitialFilterSelection(IEnumerable<ObjectType> initialFilterItemObjectTypes)
        {
            // The initial types arrive as a lazy iterator, so Contains re-runs the repository
            // lookups for every filter item. Matching uses ObjectType's equality, and an empty
            // initial list selects nothing.
            foreach (var filterItem in FilterItems.Where(filterItem => initialFilterItemObjectTypes.Contains(filterItem.ObjectType)))
            {
                filterItem.IsSelected = true;
            }
        }

        /// <summary>
        /// A lazy iterator that yields each type the repository can resolve and skips the rest, so
        /// an empty or fully unknown input yields nothing.
        /// </summary>
        private IEnumerable<ObjectType> GetObjectTypes(IEnumerable<ObjectTypeName> objectTypeNames)
        {
            foreach(ObjectTypeName objectTypeName in objectTypeNames)
            {
                ObjectType objectType;
                if(_objectTypeDefinitionRepository.TryGetObjectType(objectTypeName, out objectType))
                {
                    yield return objectType;
                }
            }
        }
    }
}
