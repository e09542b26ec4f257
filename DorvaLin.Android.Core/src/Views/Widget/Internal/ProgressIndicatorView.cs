/*
 * Shows an indeterminate progress indicator with a caption, an optional message and an optional
 * progress text, bound to a ProgressIndicatorViewModel. The constructor inflates the layout and
 * caches the text views. SetBindings then connects them to the view model.
 */
using Android.Content;
using Android.Widget;
using Cirrious.CrossCore.Droid;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
    [WidgetViewFor(typeof(ProgressIndicatorViewModel))]
    public class ProgressIndicatorView : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IScrollableWidgetView
    {
        private readonly TextView _caption;
        private readonly TextView _message;
        private readonly TextView _progressText;

        public ProgressIndicatorView(Context context) : base(context)
        {
            var root = Inflate(Context, Resource.Layout.Widget_Internal_ProgressIndicator, this);
            _caption = (TextView)root.FindViewById(Resource.Id.caption);
            _message = (TextView)root.FindViewById(Resource.Id.message);
            _progressText = (TextView)root.FindViewById(Resource.Id.progressText);
            // The bar is always indeterminate. No binding drives a progress value.
            root.FindViewById<ProgressBar>(Resource.Id.progressBar).Indeterminate = true;
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // This context takes only the view model as its data source and no Android context. It
            // must be set before the binding set is created.
            BindingContext = new MvxBindingContext(viewModel);

            var bindingSet = this.CreateBindingSet<ProgressIndicatorView, ProgressIndicatorViewModel>();
            bindingSet.Bind(_caption).For(c => c.Text).To(vm => vm.Caption).OneWay();
            bindingSet.Bind(_message).For(c => c.Text).To(vm => vm.Message).OneWay();
            // The message is hidden or shown according to the Message string itself, through
            // "VisibilityString".
            bindingSet.Bind(_message).For(c => c.Visibility).To(vm => vm.Message).WithConversion("VisibilityString").OneWay();
            bindingSet.Bind(_progressText).For(c => c.Text).To(vm => vm.ProgressText).OneWay();
            // The progress text's visibility is a separate flag, independent of the text's
            // content.
            bindingSet.Bind(_progressText).For(c => c.Visibility).To(vm => vm.IsProgressTextVisible).WithConversion("Visibility").OneWay();
            bindingSet.Apply();
        }
    }
}
