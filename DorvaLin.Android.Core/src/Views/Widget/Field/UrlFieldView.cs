/*
 * Shows a URL field in read state as underlined text that runs the view model's open-URL command
 * when tapped.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    [WidgetViewFor(typeof(UrlFieldViewModel), FormState.Read)]
    public sealed class UrlFieldView : BaseFieldReadView<string, UrlFieldViewModel>
    {
        private readonly TextView _valueView;

        public UrlFieldView(Context context) : base(context)
        {
            // Child views cannot take focus, so the tap acts as a click on the text.
            DescendantFocusability = global::Android.Views.DescendantFocusability.BlocksDescendants;
            _valueView = FindViewById<TextView>(Resource.Id.value);
            // Assigning the flags replaces any paint flags already on the view with underline
            // only.
            _valueView.PaintFlags = PaintFlags.UnderlineText;
        }

        protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldView, UrlFieldViewModel> set)
        {
            // The command is bound to the Click event of the value text.
            set.Bind(_valueView).For("Click").To(vm => vm.OpenUrlCommand).OneWay();
        }
    }
}
