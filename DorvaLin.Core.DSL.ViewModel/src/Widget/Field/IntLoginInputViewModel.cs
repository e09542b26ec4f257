/*
 * Integer variant of the login input base: removal sets the value to null, and the clear button
 * shows only while focused and holding a value.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class IntLoginInputViewModel : LoginInputViewModel<int?>
    {
        public IntLoginInputViewModel(string title, string accessibilityId) : base(title, true, accessibilityId)
        {
        }

        protected override void RemoveValue()
        {
            Value = null;
        }

        protected override void HandleRemoveButtonVisibility()
        {
            RemoveContentButton.Visibility = Value.HasValue && IsInFocus;
        }
    }
}
