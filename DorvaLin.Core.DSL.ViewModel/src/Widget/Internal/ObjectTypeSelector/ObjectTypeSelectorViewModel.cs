/*
 * Builds a multi-select list of object types, one row per added type, labelled with its
 * definition's plural display name and record icon. A type with no definition in the repository is
 * skipped and adds no row.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.MultipleChoiceSelector;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ObjectTypeSelector
{
    public class ObjectTypeSelectorViewModel : MultipleChoiceSelectorViewModelBase<ObjectTypeSelectorItemViewModel>
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IImageProviders _imageProviders;

        public ObjectTypeSelectorViewModel(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IImageProviders imageProviders)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _imageProviders = imageProviders;
        }

        public void AddObjectType(Model.Data.ObjectType objectType, bool selected)
        {
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out var objectTypeDefinition))
            {
                return;
            }
            var text = objectTypeDefinition.DisplayNamePlural;
            if (string.IsNullOrEmpty(text))
            {
                // Falls back to the type's own Name when the plural display name is null or empty.
                text = objectType.Name;
            }
            var recordIcon = objectTypeDefinition.Icons.RecordIcon;
            var icon = _imageProviders.GetIconImage(recordIcon, IconImageOptions.Default);
            // The row stores the definition's ObjectType and is wired to ItemSelectedCommand, so a
            // tap toggles it through the base selector.
            AddItem(new ObjectTypeSelectorItemViewModel(objectTypeDefinition.ObjectType, selected, text, icon, ItemSelectedCommand));
        }
    }
}
