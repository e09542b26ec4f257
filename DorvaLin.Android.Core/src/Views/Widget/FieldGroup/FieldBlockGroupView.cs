/*
 * Shows a vertical group made of an optional caption above a container of child widget views, both
 * inflated from one layout resource. SetBindings attaches the view model and binds its visibility,
 * caption and layouter one way. Caption changes reach the screen through the Caption setter, and
 * the layouter goes to the inner container. SetChildren hands child views to that same container.
 */
using Android.Content;
using Android.Runtime;
using Cirrious.MvvmCross.Binding.BindingContext;
using global::Android.Util;
using global::Android.Views;
using global::Android.Widget;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.FieldBlock;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Object = Java.Lang.Object;

namespace DorvaLin.Android.Core.Views.Widget.FieldGroup
{
    [WidgetViewFor(typeof(FieldBlockGroupViewModel), default(FormState), FormStyle.Default)]
    public sealed class FieldBlockGroupView : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IChildOwnerWidgetView
    {
        private readonly TextView _captionView;
        private readonly LayoutableContainerView _layoutableContainerView;
        private string _caption;

        public FieldBlockGroupView(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
            // The layout is inflated into this group, so the FindViewById lookups below only
            // succeed after this call.
            View.Inflate(Context, Resource.Layout.Widget_FieldGroup_FieldBlockGroup, this);

            _captionView = FindViewById<TextView>(Resource.Id.fieldBlockGroupCaption);
            _layoutableContainerView = FindViewById<LayoutableContainerView>(Resource.Id.fieldBlockGroupContent);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The binding context must be set before the binding set is created and applied.
            BindingContext = new MvxBindingContext(viewModel);
            var set = this.CreateBindingSet<FieldBlockGroupView, FieldBlockGroupViewModel>();

            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            set.Bind(this).For(view => view.Caption).To(vm => vm.Caption).OneWay();

            set.Bind(_layoutableContainerView).For(view => view.Layouter).To(vm => vm.Layouter).OneWay();

            // None of the bindings above take effect until Apply runs.
            set.Apply();
        }

        public string Caption
        {
            set
            {
                _caption = value;
                _captionView.Text = value;
                // A null or empty caption, such as "", collapses the caption view with Gone so it
                // takes up no space.
                _captionView.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
            }
            get { return _caption; }
        }

        public void SetChildren(System.Collections.Generic.IEnumerable<ICrossWidgetView<global::Android.Views.View>> children)
        {
            _layoutableContainerView.SetChildren(children);
        }
    }
}
