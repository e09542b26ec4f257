/*
 * Edit-mode view of a link list grouped by roles, made of a caption, an add button and a container
 * that holds child widget views. The constructor inflates the layout and caches the three views.
 * SetBindings connects the caption text and the add button's visibility, image and click to the
 * view model. SetChildren places the child views inside the container rather than directly in this
 * layout.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.LinkListGroupedByRoles
{
    [WidgetViewFor(typeof(LinkListGroupedByRolesViewModel), FormState.Edit)]
    public class LinkListGroupedByRolesEditView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView,
        IChildOwnerWidgetView
    {
        private readonly TextView _caption;
        private readonly LinearLayout _container;
        private readonly ImageView _addButton;

        /// <summary>
        /// Passing the style attribute lets the theme supply defaults for this view; inflating with
        /// this as root attaches the layout's contents to the view, so the FindViewById calls below
        /// can find them.
        /// </summary>
        public LinkListGroupedByRolesEditView(Context context) : base(context, null,
            Resource.Attribute.LinkListGroupedByRolesStyleAttribute)
        {
            var inflatedView = Inflate(Context, Resource.Layout.Widget_LinkListGroupedByRoles_Edit, this);
            _caption = inflatedView.FindViewById<TextView>(Resource.Id.caption);
            _container = inflatedView.FindViewById<LinearLayout>(Resource.Id.linkListSectionContainer);
            _addButton = inflatedView.FindViewById<ImageView>(Resource.Id.linkListAdd);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // BindingContext must exist before CreateBindingSet, since the set binds against this
            // owner's context with the view model as its source.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var bindingSet = this.CreateBindingSet<LinkListGroupedByRolesEditView, LinkListGroupedByRolesViewModel>();

            bindingSet.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility)
                .WithConversion("Visibility").OneWay();

            bindingSet.Bind(_caption).For(v => v.Text).To(vm => vm.Caption).OneWay();
            bindingSet.Bind(_addButton).For(view => view.Visibility).To(vm => vm.AddIconVisible)
                .WithConversion("Visibility").OneWay();
            bindingSet.Bind(_addButton).For("CrossImage").To(vm => vm.AddIcon).OneWay();

            // nameof yields "Click", so the button's click event is the binding target and
            // AddIconCommand runs when the event fires.
            bindingSet.Bind(_addButton).For(nameof(_addButton.Click)).To(vm => vm.AddIconCommand).OneWay();

            bindingSet.Apply();
        }

        public void SetChildren(IEnumerable<ICrossWidgetView<View>> children)
        {
            foreach (var view in children.Select(child => child.PlatformView))
            {
                _container.AddView(view);
            }
        }
    }
}
