/*
 * Provides a field-group widget with a caption, a quick-edit icon and a container that holds child
 * widget views. It is registered for both the read and edit parents view models in read state.
 * SetBindings therefore binds against their shared base type, ParentsViewModelBase. SetChildren
 * places the children's native views in the container, one after another, in the order they are
 * enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Android.Core.Views.Widget.Parents
{
    [WidgetViewFor(typeof(ParentsReadViewModel), FormState.Read, FormStyle.Default)]
    [WidgetViewFor(typeof(ParentsEditViewModel), FormState.Read, FormStyle.Default)] // Don't know why, but we're supposed to set both read *and* edit
    public sealed class ParentsView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView, IChildOwnerWidgetView
    {
        private readonly TextView _caption;
        private readonly LinearLayout _container;
        private readonly ImageView _quickEditImageView;

        /// <summary>
        /// The base receives null attributes and FieldGroupStyleAttribute as its default style.
        /// </summary>
        public ParentsView(Context context) 
            : base(context, null, Resource.Attribute.FieldGroupStyleAttribute)
        {
            var view = Inflate(Context, Resource.Layout.Widget_Parents, this);
            _caption = view.FindViewById<TextView>(Resource.Id.caption);
            _container = view.FindViewById<LinearLayout>(Resource.Id.parentsSectionContainer);
            _quickEditImageView = view.FindViewById<ImageView>(Resource.Id.quickEditIcon);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // HINT Due to the way things are initialized this is not our BindingContext object
            // But rather our parent's (OverlayPageView') BindingContext object, which wraps our own widget.
            // Since this is _correct_ behavior we have to do as well and set our own BindingContext
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            // Typing the set to ParentsViewModelBase lets one set of bindings serve both
            // registered view model types.
            var bindingSet = this.CreateBindingSet<ParentsView, ParentsViewModelBase>();
            bindingSet.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            // OneTime reads Caption once, when Apply runs, so later caption changes do not reach
            // the view.
            bindingSet.Bind(_caption).For("TranslationText").To(vm => vm.Caption).OneTime();

            // The icon image, the click command and the icon's visibility are three separate
            // view-model members, each bound one way.
            bindingSet.Bind(_quickEditImageView).For("CrossImage").To(vm => vm.QuickEditImageViewModel).OneWay();
            bindingSet.Bind(_quickEditImageView).For("Click").To(vm => vm.QuickEditIconCommand).OneWay();
            bindingSet.Bind(_quickEditImageView).For(view => view.Visibility).To(vm => vm.IsQuickEditIconVisible).WithConversion("Visibility").OneWay();
            bindingSet.Apply();
        }

        public void SetChildren(IEnumerable<ICrossWidgetView<global::Android.Views.View>> children)
        {
            // Select is lazy, so each PlatformView is read inside the loop below.
            var views = children.Select(child => child.PlatformView);
            foreach (var view in views)
            {
                // Each call appends and removes nothing already in the container. Android throws
                // if a child view already has a parent.
                _container.AddView(view);
            }
        }
    }
}
