/*
 * Read-state block that groups field widgets under a caption. The constructor puts a
 * FieldGroupFieldsView in the block's content area. SetChildren adds each child widget's platform
 * view to that container in the order given. SetBindings ties the block's visibility, caption,
 * style, disabled state and action button to a FieldGroupViewModel. The two calls touch different
 * things and do not depend on each other's order.
 */
using System;
using System.Linq;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.FieldGroup;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.Model.Form;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Custom;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using DorvaLin.Core.Base.Resource;
using Android.Runtime;

namespace DorvaLin.Android.Core.Views.Widget.FieldGroup
{
    [WidgetViewForAttribute(typeof(FieldGroupViewModel), FormState.Read, FormStyle.Default)]
    public sealed class FieldGroupView : BlockView, IBindingOwnerWidgetView, IChildOwnerWidgetView
    {
        private readonly FieldGroupFieldsView _fieldGroupContainer;

        protected override CrossThickness ContentStylePadding { get; } = Dimensions.FieldGroupContentStylePadding;

        /// <summary>
        /// Passing FieldGroupStyleAttribute as the default style attribute lets the theme's value
        /// for it style this block.
        /// </summary>
        public FieldGroupView(Context context) : base(context, null, Resource.Attribute.FieldGroupStyleAttribute)
        {
            _fieldGroupContainer = new FieldGroupFieldsView(context);
            SetContentView(_fieldGroupContainer);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // Unlike TagSelectorView, which passes null in this slot, the view itself is passed
            // along with the view model.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<FieldGroupView, FieldGroupViewModel>();

            set.Bind(this)
                .For(field => field.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility")
                .OneWay();

            // No mode is set for the caption, so it uses the binding's default direction.
            set.Bind(this)
                .For(textView => textView.Caption)
                .To(vm => vm.Caption);

            set.Bind(this)
                .For(view => view.BlockStyle)
                .To(vm => vm.BlockStyle)
                .OneWay();

            set.Bind(this)
                .For(view => view.Disabled)
                .To(vm => vm.Disabled)
                .OneWay();

            set.Bind(this)
                .For("BlockActionButton")
                .To(vm => vm.ActionButton)
                .OneWay();

            set.Apply();
        }

        public void SetChildren(System.Collections.Generic.IEnumerable<ICrossWidgetView<View>> children)
        {
            // Views are appended after any already in the container, so calling again adds rather
            // than replaces; Android throws if a child view already has a parent.
            foreach (var c in children.Select(child => child.PlatformView))
            {
                _fieldGroupContainer.AddView(c);
            }
        }

        /// <summary>
        /// Creates an inflater from the current Context on each read.
        /// </summary>
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        /// <summary>
        /// Assigned by SetBindings and null before it runs.
        /// </summary>
        public IMvxBindingContext BindingContext { get; set; }
    }
}
