/*
 * Shows one toggle setting as a caption and a switch. The constructor inflates the toggle layout
 * into this view and keeps both controls. SetBindings binds them, plus the view's own visibility,
 * to a ToggleSettingViewModelBase.
 */
using Android.Content;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using AndroidX.AppCompat.Widget;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.DSL.ViewModel.Widget.Settings;
using View = Android.Views.View;

namespace DorvaLin.Android.Core.Views.Widget.Settings
{
    [WidgetViewFor(typeof(ToggleSettingViewModelBase), FormState.Read, FormStyle.Default)]
    public sealed class ToggleSettingView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
    {
        private readonly TextView _toggleCaption;
        private readonly SwitchCompat _toggleSwitchCompat;

        public ToggleSettingView(Context context) 
            : base(context)
        {
            var view = View.Inflate(Context, Resource.Layout.Widget_Settings_ToggleSetting, this);
            _toggleCaption = view.FindViewById<TextView>(Resource.Id.settingsToggleText);
            _toggleSwitchCompat = view.FindViewById<SwitchCompat>(Resource.Id.settingsToggleSwitch);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // Assigned first so the set below has the view model as its source.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            var set = this.CreateBindingSet<ToggleSettingView, ToggleSettingViewModelBase>();

            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();

            set.Bind(_toggleCaption).For(v => v.Text).To(vm => vm.Caption).OneWay();
            // Two-way, so flipping the switch writes IsChecked back to the view model.
            set.Bind(_toggleSwitchCompat).For(s => s.Checked).To(vm => vm.IsChecked).TwoWay();
            // The view model exposes Disabled rather than Enabled, so the value is negated:
            // Disabled true gives Enabled false, and the disabled switch ignores touches.
            set.Bind(_toggleSwitchCompat).For(s => s.Enabled).To(vm => vm.Disabled).WithConversion("BooleanNegation").OneWay();
            
            set.Apply();
        }
    }
}
