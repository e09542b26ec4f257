/*
 * Lays out a toolbar row of child widget views followed by a fixed-width search box. The search
 * term is bound two ways to a ToolbarSearchViewModel, and the placeholder, search and clear
 * commands, visibility and focus request are bound from it as well. SetChildren adds the supplied
 * children and then the search box, so the box is the last child. OnMeasure and OnLayout place the
 * children left to right with margins around the box, and Measure returns the pixel width from the
 * latest measure pass.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;

namespace DorvaLin.Android.Core.Views.Widget.Header
{
    [WidgetViewFor(typeof(ToolbarSearchViewModel))]
    public sealed class ToolbarSearchView
        : ViewGroup,
            IBindingOwnerWidgetView,
            IChildOwnerWidgetView,
            IDefaultHeaderItemView
    {
        private readonly SearchEditText _searchBoxView;
        private readonly int _searchBoxWidth;
        private readonly int _itemVerticalMargin;

        private bool _searchFieldFocused;

        public ToolbarSearchView(Context context)
            : base(context)
        {
            // With BeforeDescendants and focus allowed in touch mode, the group itself can take
            // focus ahead of its children, so focus can rest here rather than landing in the
            // search box.
            Focusable = true;
            FocusableInTouchMode = true;
            DescendantFocusability = DescendantFocusability.BeforeDescendants;
            _searchBoxView = new SearchEditText(Context);
            // Both sizes are pixel values from dimension resources. The margin is used as
            // horizontal spacing on either side of the search box.
            _searchBoxWidth = Resources.GetDimensionPixelSize(Resource.Dimension.ToolbarSearchBoxWidth);
            _itemVerticalMargin = Resources.GetDimensionPixelSize(Resource.Dimension.FormHeaderItemVerticalMargin);
        }

        public LayoutInflater LayoutInflater => ((Activity)Context).LayoutInflater;
        public IMvxBindingContext BindingContext { get; set; }

        public bool SearchFieldFocused
        {
            get { return _searchFieldFocused; }
            set
            {
                // Only a change to true requests focus. Setting false does not clear focus, and a
                // true that arrives while the box is hidden is not retried until the value goes
                // false and back to true.
                if (_searchFieldFocused == value)
                {
                    return;
                }

                _searchFieldFocused = value;
                if (_searchFieldFocused)
                {
                    FocusSearchField();
                }
            }
        }

        public void SetChildren(
            System.Collections.Generic.IEnumerable<DorvaLin.Core.Framework.Widget.View.ICrossWidgetView<View>>
                children
        )
        {
            foreach (var c in children.Select(child => child.PlatformView))
            {
                AddView(c);
            }

            AddView(_searchBoxView);
        }

        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<ToolbarSearchView, ToolbarSearchViewModel>();
            set.Bind(_searchBoxView.EditText)
                .For(t => t.Text)
                .To(vm => vm.SearchField.SearchTerm)
                .TwoWay();
            set.Bind(_searchBoxView.EditText)
                .For(t => t.Hint)
                .To(vm => vm.SearchPlaceHolderText)
                .OneWay();
            set.Bind(_searchBoxView)
                .For("Search")
                .To(vm => vm.SearchField.ExecuteSearchCommand);
            set.Bind(_searchBoxView.ClearSearchButton)
                .For("Click")
                .To(vm => vm.SearchField.ClearSearchCommand);
            set.Bind(_searchBoxView)
                .For(view => view.Visibility)
                .To(vm => vm.SearchFieldVisible).WithConversion("Visibility")
                .OneWay();
            set.Bind(this)
                .For(view => view.SearchFieldFocused)
                .To(vm => vm.SearchFieldFocused)
                .OneWay();
            set.Apply();
        }

        private void FocusSearchField()
        {
            if (_searchBoxView.Visibility == ViewStates.Visible)
            {
                _searchBoxView.RequestFocus();
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The height size is taken from the spec whatever its mode, and each visible child is
            // forced to exactly that height.
            var height = MeasureSpec.GetSize(heightMeasureSpec);
            var totalWidth = 0;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                {
                    continue;
                }

                // The search box is measured at exactly its resource width, while other children
                // pick their own width under an unspecified spec.
                var childWidthMeasureSpec = child == _searchBoxView
                    ? MeasureSpec.MakeMeasureSpec(_searchBoxWidth, MeasureSpecMode.Exactly)
                    : MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                child.Measure(childWidthMeasureSpec, MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
                totalWidth += child.MeasuredWidth;
                if (child == _searchBoxView)
                {
                    // Measure reserves the margin on both sides of the box. For example, children
                    // of 40 and 30 px, a 200 px box and an 8 px margin give 40 + 30 + 200 + 16 =
                    // 286 px.
                    totalWidth += _itemVerticalMargin * 2;
                }
            }

            SetMeasuredDimension(totalWidth, height);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            var startWidth = 0;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                {
                    continue;
                }

                // Because the box is the last child, the leading margin is added here only when
                // every earlier child is Gone or absent; the trailing margin always follows the
                // box.
                if (child == _searchBoxView && startWidth == 0)
                {
                    startWidth += _itemVerticalMargin;
                }

                // Children sit at the top edge with their measured height, which OnMeasure set to
                // the parent's height.
                child.Layout(startWidth, 0, startWidth + child.MeasuredWidth, child.MeasuredHeight);
                startWidth += child.MeasuredWidth;
                if (child == _searchBoxView)
                {
                    startWidth += _itemVerticalMargin;
                }
            }
        }

        public DorvaLin.Core.Framework.Widget.WidgetViewModel ItemViewModel =>
            BindingContext?.DataContext as
            DorvaLin.Core.Framework.Widget.WidgetViewModel;

        public double Measure()
        {
            // Returns the width in pixels from the last OnMeasure, or 0 before any measure pass.
            return MeasuredWidth;
        }
    }
}
