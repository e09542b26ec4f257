/*
 * String variant of the login input base: an empty string counts as no value, removal sets the
 * empty string rather than null, and the clear button shows only while focused with non-empty
 * text.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class StringLoginInputViewModel : LoginInputViewModel<string>
    {
        public int MaximumLength { get; set; }

        public StringLoginInputViewModel(string title, string accessibilityId) : base(title, true, accessibilityId)
        {
        }

        public override bool HasValue => !string.IsNullOrEmpty(Value);

        protected override void RemoveValue()
        {
            Value = string.Empty;
        }

        protected override void HandleRemoveButtonVisibility()
        {
            RemoveContentButton.Visibility = !string.IsNullOrEmpty(Value) && IsInFocus;
        }
    }
}
