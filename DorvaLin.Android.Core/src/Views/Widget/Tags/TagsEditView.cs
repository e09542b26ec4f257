/*
 * Edit-state widget for TagsViewModel, built as a block whose content is a container that stacks
 * the rendered tags above an input line with an edit icon at the bottom right. SetBindings gives
 * the block its visibility, style and caption, and routes clicks to ShowSelectorCommand. After
 * Apply it attaches the renderable tag view to the same binding context. The container's measure
 * and layout depend on children being added in the order tags, action icon, input line.
 */
namespace DorvaLin.Android.Core.Views.Widget.Tags
{
    using global::Android.Content;
    using global::Android.Views;
    using global::Android.Widget;

    using AndroidX.Core.Content;

    using Cirrious.MvvmCross.Binding.BindingContext;

    using DorvaLin.Android.Core.Rendering.View;
    using DorvaLin.Android.Core.Util;
    using DorvaLin.Android.Core.Views.Bindable;
    using DorvaLin.Android.Core.Views.Custom;
    using DorvaLin.Core.Base.Resource;
    using DorvaLin.Core.DSL.Model.Form;
    using DorvaLin.Core.DSL.ViewModel.Widget.Tags;
    using DorvaLin.Core.Framework.Widget;
    using DorvaLin.Core.Framework.Widget.View;
    using Resource = _Microsoft.Android.Resource.Designer.Resource;

    [WidgetViewFor(typeof(TagsViewModel), FormState.Edit)]
    public class TagsEditView : BlockView, IBindingOwnerWidgetView
    {
        private readonly BindableRenderableView _renderableView;

        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public TagsEditView(Context context) : base(context)
        {
            // Children must be added in exactly this order, because the container reads them by
            // index 0, 1 and 2.
            var containerView = new TagsEditContainerView(context);

            _renderableView = new BindableRenderableView(context) { Renderer = new TagsRenderer() };
            containerView.AddView(_renderableView);

            var editActionButton = new ImageView(context);
            editActionButton.SetImageDrawable(ContextCompat.GetDrawable(context, Resource.Drawable.command_edit));
            containerView.AddView(editActionButton);

            var inputLineView = new InputLineView(context);
            containerView.AddView(inputLineView);

            SetContentView(containerView);
        }

        public IMvxBindingContext BindingContext { get; set; }
        
        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxBindingContext(viewModel);

            var bindingSet = this.CreateBindingSet<TagsEditView, TagsViewModel>();

            bindingSet.Bind(this)
               .For(view => view.Visibility)
               .To(vm => vm.Visibility)
               .WithConversion("Visibility")
               .OneWay();
            
            bindingSet.Bind(this)
                .For(view => view.BlockStyle)
                .To(vm => vm.BlockStyle)
                .OneWay();
            
            bindingSet.Bind(this)
                .For(view => view.Caption)
                .To(vm => vm.Caption)
                .OneWay();
            bindingSet.Bind(this)
                .For("Click")
                .To(vm => vm.ShowSelectorCommand)
                .OneWay();

            bindingSet.Apply();
            
            // Runs after Apply so the tag renderer shares the binding context just created for
            // this view model.
            _renderableView.AttachToBindingContext(BindingContext);
        }

        /// <summary>
        /// Lays out exactly three children with the tags and input line stacked on the left and the
        /// action icon in the bottom-right corner.
        /// </summary>
        private class TagsEditContainerView : ViewGroup
        {
            /// <summary>
            /// All spacing values are converted from point constants to pixels once, at
            /// construction.
            /// </summary>
            private readonly int _tagsBottomMargin;
            private readonly int _actionButtonImageSize;
            private readonly int _actionButtonWidth;
            private readonly int _actionButtonHeight;
            private readonly int _actionButtonMargin;

            public TagsEditContainerView(Context context) : base(context)
            {
                _tagsBottomMargin = context.ConvertPointsToPixels(Dimensions.TagContentInputLineSpacing);
                _actionButtonImageSize = context.ConvertPointsToPixels(Dimensions.FieldEditActionButtonIconSize);
                _actionButtonWidth = context.ConvertPointsToPixels(Dimensions.FieldEditActionButtonWidth);
                _actionButtonHeight = context.ConvertPointsToPixels(Dimensions.FieldEditActionButtonHeight);
                _actionButtonMargin = context.ConvertPointsToPixels(Dimensions.FieldEditActionBottomRightMargin);
            }

            protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
            {
                // The width must be bounded because both column children are sized from it; with
                // no bounded width or without exactly three children the container measures as
                // zero by zero.
                if (View.MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified || ChildCount != 3)
                {
                    SetMeasuredDimension(0, 0);
                    return;
                }

                var tagsView = GetChildAt(0);
                var actionView = GetChildAt(1);
                var inputLineView = GetChildAt(2);

                if (tagsView == null || actionView == null || inputLineView == null)
                {
                    SetMeasuredDimension(0, 0);
                    return;
                }

                var width = View.MeasureSpec.GetSize(widthMeasureSpec);

                // The tags and input line get the width left after reserving the action button,
                // clamped at 0 (400 px wide minus a 48 px button gives 352), and an unspecified
                // height so they take their natural height.
                tagsView.Measure(
                    View.MeasureSpec.MakeMeasureSpec(Java.Lang.Math.Max(0, width - _actionButtonWidth), MeasureSpecMode.Exactly),
                    View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));

                // The icon is measured as a square of the icon size, which is separate from the
                // larger button width and height reserved around it.
                actionView.Measure(
                    View.MeasureSpec.MakeMeasureSpec(_actionButtonImageSize, MeasureSpecMode.Exactly),
                    View.MeasureSpec.MakeMeasureSpec(_actionButtonImageSize, MeasureSpecMode.Exactly));

                inputLineView.Measure(
                    View.MeasureSpec.MakeMeasureSpec(Java.Lang.Math.Max(0, width - _actionButtonWidth), MeasureSpecMode.Exactly),
                    View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));

                var height = Java.Lang.Math.Max(
                    tagsView.MeasuredHeight + _tagsBottomMargin + inputLineView.MeasuredHeight,
                    _actionButtonHeight);
                
                SetMeasuredDimension(width, height);
            }

            protected override void OnLayout(bool changed, int l, int t, int r, int b)
            {
                // Places a child at its measured size with its top-left corner at the given
                // position.
                void LayoutView(View view, int left, int top)
                {
                    view.Layout(left, top, left + view.MeasuredWidth, top + view.MeasuredHeight);
                }

                // Same guards as measuring, so a mismatched child set is left unplaced.
                if (ChildCount != 3)
                {
                    return;
                }

                var tagsView = GetChildAt(0);
                var actionView = GetChildAt(1);
                var inputLineView = GetChildAt(2);

                if (tagsView == null || actionView == null || inputLineView == null)
                {
                    return;
                }

                LayoutView(tagsView, 0, MeasuredHeight - inputLineView.MeasuredHeight - _tagsBottomMargin - tagsView.MeasuredHeight);
                // The icon sits inset from the bottom-right corner by the margin on both axes.
                LayoutView(
                    actionView,
                    MeasuredWidth - _actionButtonMargin - _actionButtonImageSize,
                    MeasuredHeight - _actionButtonMargin - _actionButtonImageSize);
                // The input line is always flush with the bottom edge.
                LayoutView(inputLineView, 0, MeasuredHeight - inputLineView.MeasuredHeight);
            }
        }
    }
}
