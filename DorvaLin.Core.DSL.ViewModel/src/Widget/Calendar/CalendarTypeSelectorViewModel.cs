/*
 * Fills the calendar type selector with items for object types found in the definition repository,
 * plus an optional public-holidays item. Every item is built with the inherited
 * ItemSelectedCommand and added through the inherited AddItem.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.MultipleChoiceSelector;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ObjectTypeSelector;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar
{
    public class CalendarTypeSelectorViewModel : MultipleChoiceSelectorViewModelBase<MultipleChoiceSelectorItemViewModel>
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        public CalendarTypeSelectorViewModel(IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        public void AddObjectType(ObjectTypeName objectTypeName, bool selected)
        {
            // Object types without a definition are skipped silently, so no item is added for
            // them.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeName, out IObjectTypeDefinition objectTypeDef))
            {
                return;
            }

            // Falls back to the object type's name when the plural display name is null or empty.
            string title = !string.IsNullOrEmpty(objectTypeDef.DisplayNamePlural) ? objectTypeDef.DisplayNamePlural : objectTypeDef.ObjectType.Name;
            var item = new ObjectTypeSelectorItemViewModel(objectTypeDef.ObjectType, selected, title, null, ItemSelectedCommand);
            AddItem(item);
        }

        public void AddShowPublicHolidaysItem(bool selected)
        {
            var item = new CalendarPublicHolidaysItemSelectorViewModel(selected, ItemSelectedCommand);
            AddItem(item);
        }
    }
}
