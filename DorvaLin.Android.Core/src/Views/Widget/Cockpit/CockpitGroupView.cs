/*
 * Shows a cockpit group as a block whose content is a layoutable container, and that container
 * places the group's children. SetBindings binds the block's style, visibility, caption and
 * disabled state one way. It also binds the container's Layouter to the view model's layouter, so
 * the arrangement of the children comes from the view model. SetChildren passes the children
 * straight to the container.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Cockpit;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Cockpit
{
    [WidgetViewForAttribute(typeof(CockpitGroupViewModel))]
    public sealed class CockpitGroupView : BlockView, IBindingOwnerWidgetView, IChildOwnerWidgetView
    {
        /// <summary>
        /// Created in the constructor and set as the block content; both the Layouter binding and
        /// SetChildren target it.
        /// </summary>
        private readonly LayoutableContainerView _layoutableContainerView;

        public global::Android.Views.LayoutInflater LayoutInflater => global::Android.Views.LayoutInflater.From(Context);
        public IMvxBindingContext BindingContext { get; set; }

        public CockpitGroupView(Context context) : base(context)
        {
            _layoutableContainerView = new LayoutableContainerView(Context);
            SetContentView(_layoutableContainerView);
        }
        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<CockpitGroupView, CockpitGroupViewModel>();

            set.Bind(this)
               .For(view => view.BlockStyle)
               .To(vm => vm.BlockStyle)
               .OneWay();

            set.Bind(this)
               .For(view => view.Visibility)
               .To(vm => vm.Visibility)
               .WithConversion("Visibility")
               .OneWay();

            set.Bind(this)
               .For(view => view.Caption)
               .To(vm => vm.Caption)
               .OneWay();

            set.Bind(this)
               .For(view => view.Disabled)
               .To(vm => vm.Disabled)
               .OneWay();

            // The target here is the inner container rather than this view, while the source is
            // still the group view model.
            set.Bind(_layoutableContainerView)
               .For(view => view.Layouter)
               .To(vm => vm.Layouter)
               .OneWay();

            set.Apply();
        }

        /// <summary>
        /// The children never become direct children of this view; the container receives them, and
        /// its bound layouter decides their placement.
        /// </summary>
        public void SetChildren(IEnumerable<ICrossWidgetView<View>> children)
        {
            _layoutableContainerView.SetChildren(children);
        }
    }
}
