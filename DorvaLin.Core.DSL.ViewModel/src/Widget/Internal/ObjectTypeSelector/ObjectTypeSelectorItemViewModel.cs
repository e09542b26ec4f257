/*
 * Represents a selector row that also carries the object type it stands for, so a caller can read
 * back which types are selected.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ObjectTypeSelector
{
    public class ObjectTypeSelectorItemViewModel : MultipleChoiceSelector.MultipleChoiceSelectorItemViewModel
    {
        public Model.Data.ObjectType ObjectType { get; }

        public ObjectTypeSelectorItemViewModel(
            Model.Data.ObjectType objectType,
            bool selected,
            string caption,
            Framework.Common.Imaging.ICrossImage icon,
            System.Windows.Input.ICommand onItemSelectedCommand) : base(selected, caption, icon, onItemSelectedCommand)
        {
            ObjectType = objectType;
        }
    }
}
