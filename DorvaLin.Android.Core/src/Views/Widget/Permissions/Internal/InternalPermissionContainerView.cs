/*
 * Stacks child widget views vertically inside a block, with an invisible divider as the gap
 * between them, and binds the block's style, visibility, caption and disabled state to a
 * permissions container view model. The constructor builds the layout and installs it as the
 * content. A caller then supplies the children through SetChildren and the view model through
 * SetBindings. SetChildren only appends, so calling it twice adds both sets of children.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using System.Collections.Generic;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Permissions.Internal
{
    /// <summary>
    /// View for internal permission container widget
    /// </summary>
    [WidgetViewFor(typeof(GwInternalPermissionsViewModel))]
    [WidgetViewFor(typeof(TortaVelPermissionOwnersViewModel))]
    public class InternalPermissionContainerView : BlockView, IBindingOwnerWidgetView, IChildOwnerWidgetView
    {
        private readonly LinearLayout _linearLayout;

        /// <summary>
        /// Gets layout inflater
        /// </summary>
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        /// <summary>
        /// Gets or sets view model for binding
        /// </summary>
        /// <value>The binding context.</value>
        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalPermissionContainerView"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public InternalPermissionContainerView(Context context) : base(context)
        {
            // ShowDividers.Middle draws the divider only between children, so the spacing appears
            // between items and not above the first child or below the last.
            _linearLayout = new LinearLayout(Context)
            {
                Orientation = Orientation.Vertical,
                ShowDividers = ShowDividers.Middle
            };

            // Alpha 0 makes the shape invisible, so the divider adds a gap without drawing
            // anything.
            ShapeDrawable placeholderDiv = new ShapeDrawable
            {
                Alpha = 0
            };
            // The spacing constant is in points and is converted to device pixels. It becomes the
            // divider's intrinsic height, which sets the size of each gap.
            placeholderDiv.SetIntrinsicHeight(Context.ConvertPointsToPixels(Dimensions.InternalPermissionChildrenSpacing));
            _linearLayout.SetDividerDrawable(placeholderDiv);
            SetContentView(_linearLayout);

        }

        /// <summary>
        /// Sets the children.
        /// </summary>
        /// <param name="children">Children.</param>
        public void SetChildren(IEnumerable<ICrossWidgetView<View>> children)
        {
            foreach (var child in children)
            {
                // Each child fills the container's width and takes the height of its own content.
                _linearLayout.AddView(child.PlatformView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            }
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The context is assigned before CreateBindingSet because the set is built on this
            // view as the binding owner.
            BindingContext = new Cirrious.MvvmCross.Binding.Droid.BindingContext.MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<InternalPermissionContainerView, IInternalPermissionContainerViewModel>();
            set.Bind(this).For(view => view.BlockStyle).To(vm => vm.BlockStyle).OneWay();
            // The "Visibility" converter maps the view model's value to an Android visibility
            // state.
            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            set.Bind(this).For(view => view.Caption).To(vm => vm.Caption.Value).OneWay();
            set.Bind(this).For(view => view.Disabled).To(vm => vm.Disabled).OneWay();
            // None of the bindings above take effect until Apply runs.
            set.Apply();

        }
    }
}
