/*
 * Read-only view for a phone string field whose value text is wired to the view model's dial
 * command and underline flag.
 */
using DorvaLin.Android.Core.Converters;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;

using Cirrious.MvvmCross.Binding.BindingContext;

using Android.Content;
using Android.Views;
using Android.Widget;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    [WidgetViewFor(typeof(PhoneFieldViewModel))]
    public sealed class PhoneFieldView : BaseFieldReadView<string, PhoneFieldViewModel>
    {
        #region Constructor
        public PhoneFieldView(Context context) : base(context)
        {
            DescendantFocusability = DescendantFocusability.BlocksDescendants; // workaround for Android 4.1.2: otherwise disabled TextView is focusable
        }
        #endregion

        #region Overrides
        protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldView, PhoneFieldViewModel> set)
        {
            // A click runs DialNumberCommand, and TextUnderline, a custom binding target, follows
            // CheckForSimCard one way, so the underline tracks that flag without writing back.
            var valueView = FindViewById<TextView>(Resource.Id.value);

            set.Bind(valueView).For("Click").To(vm => vm.DialNumberCommand).OneWay();
            set.Bind(valueView).For("TextUnderline").To(vm => vm.CheckForSimCard).OneWay();
        }
        #endregion
    }
}
