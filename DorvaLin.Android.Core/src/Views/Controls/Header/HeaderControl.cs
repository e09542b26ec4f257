/*
 * Lays out a page header of fixed height: a row of action buttons on the left, another on the
 * right, a title filling the gap between them, a progress bar along the bottom and a one-pixel
 * border line under it. Child views arrive from layout inflation and are captured in OnViewAdded
 * by type and id, and the action and progress-bar properties then feed them. Setting LeftActions
 * or RightActions rebuilds that side's buttons, choosing a view class per item type, and each
 * button view binds itself to its item through MvvmCross bindings. Measuring gives the side panels
 * their width first and the title the remainder, and layout places them by the same arithmetic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Controls.Panel;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Layout;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Controls.Header;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Android.Core.Views.Controls.Header
{
    [Register("dorvaLin.android.core.views.controls.header.HeaderControl")]
    public class HeaderControl : ViewGroup, ICrossHeaderControl
    {
        private Paint _bottomBorderPaint;
        private StackPanelControl _leftItemsStackPanel;
        private StackPanelControl _rightItemsStackPanel;
        private ParentCenteredTextView _captionView;
        /// <summary>
        /// The flag last set; the getter returns it even if Visibility is changed elsewhere.
        /// </summary>
        private bool _visible;
        private IReadOnlyCollection<ICrossHeaderActionItem> _leftActions;
        private IReadOnlyCollection<ICrossHeaderActionItem> _rightActions;
        private ProgressBarView _progressBarView;
        private IProgressBar _progressBar;

        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
                Visibility = _visible ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public string Title
        {
            get
            {
                // Before the title view is captured the getter gives null and the setter discards
                // the value.
                return _captionView?.Text;
            }
            set
            {
                if (_captionView != null)
                    _captionView.Text = value;
            }
        }

        public IReadOnlyCollection<ICrossHeaderActionItem> LeftActions
        {
            get
            {
                return _leftActions;
            }
            set
            {
                _leftActions = value;
                UpdateLeftViews();
            }
        }

        public IReadOnlyCollection<ICrossHeaderActionItem> RightActions
        {
            get
            {
                return _rightActions;
            }
            set
            {
                _rightActions = value;
                UpdateRightViews();
            }
        }

        public IProgressBar ProgressBar
        {
            get
            {
                return _progressBar;
            }
            set
            {
                _progressBar = value;

                // Either order works: this setter feeds an already captured view, and OnViewAdded
                // feeds a later view from the stored value.
                if (_progressBarView != null && _progressBar != null)
                    _progressBarView.DataContext = _progressBar;
            }
        }

        public HeaderControl(Context context) : base(context)
        {
            Initialize();
        }

        public HeaderControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public HeaderControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        private void Initialize()
        {
            SetBackgroundColor(Colors.FormRecordBackground.ToAndroidColor());

            _bottomBorderPaint = new Paint
            {
                Color = Colors.FormHeaderBottomBorder.ToAndroidColor(),
                StrokeWidth = 1
            };

            // ViewGroup skips OnDraw by default; clearing that flag lets the bottom border line be
            // painted.
            SetWillNotDraw(false);
        }

        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);

            // A stack panel with neither id still gets spacing and horizontal orientation but is
            // not stored, so it is not measured or laid out here.
            if (child is StackPanelControl stackPanel)
            {
                if (child.Id == Resource.Id.leftItems)
                    _leftItemsStackPanel = stackPanel;
                else if (child.Id == Resource.Id.rightItems)
                    _rightItemsStackPanel = stackPanel;

                stackPanel.ItemSpacing = (float)Dimensions.ControlContainerItemSpacing;
                stackPanel.Orientation = StackPanelControl.LayoutOrientation.Horizontal;
            }
            else if (child is ParentCenteredTextView parentCenteredTextView)
            {
                _captionView = parentCenteredTextView;

                _captionView.SetAccessibilityId(@"HeaderControl_Title");
            }
            else if (child is ProgressBarView progressBarView)
            {
                _progressBarView = progressBarView;

                if (ProgressBar != null)
                    progressBarView.DataContext = ProgressBar;
            }
        }

        /// <summary>
        /// The header height comes from HeaderControlHeight, not from heightMeasureSpec, and the
        /// width spec's size is used whatever its mode. Example: 1080 px available with 48 px
        /// padding leaves 984; side panels measuring 200 and 150 leave the title exactly 634,
        /// clamped at zero if the panels overrun.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int horizontalPaddingInPixels = Context.ConvertPointsToPixels(Dimensions.HeaderControlHorizontalPadding);
            int availableWidth = MeasureSpec.GetSize(widthMeasureSpec);
            int measuredHeight = Context.ConvertPointsToPixels(Dimensions.HeaderControlHeight);

            int availableSectionWidth = availableWidth - (horizontalPaddingInPixels * 2);

            // Side panels get at most the section width, so they may shrink, and an exact height
            // equal to their layout-parameter height.
            _leftItemsStackPanel?.Measure(MeasureSpec.MakeMeasureSpec(availableSectionWidth, MeasureSpecMode.AtMost),
                MeasureSpec.MakeMeasureSpec(_leftItemsStackPanel.LayoutParameters.Height, MeasureSpecMode.Exactly));

            _rightItemsStackPanel?.Measure(MeasureSpec.MakeMeasureSpec(availableSectionWidth, MeasureSpecMode.AtMost),
                MeasureSpec.MakeMeasureSpec(_rightItemsStackPanel.LayoutParameters.Height, MeasureSpecMode.Exactly));

            int statusViewWidth = Math.Max(0, availableSectionWidth - (_leftItemsStackPanel?.MeasuredWidth ?? 0) - (_rightItemsStackPanel?.MeasuredWidth ?? 0));
            _captionView?.Measure(MeasureSpec.MakeMeasureSpec(statusViewWidth, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(_captionView.LayoutParameters.Height, MeasureSpecMode.Exactly));

            // The progress bar spans the full width, ignoring the padding.
            _progressBarView?.Measure(MeasureSpec.MakeMeasureSpec(availableWidth, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(_progressBarView.LayoutParameters.Height, MeasureSpecMode.Exactly));

            SetMeasuredDimension(availableWidth, measuredHeight);
        }

        /// <summary>
        /// Sections share one vertical offset that centres a section-high band in the header: a 168
        /// px header with a 120 px section gives 24 px above and below. Each child is then placed
        /// at that top with its own measured height.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int sectionHeight = Context.ConvertPointsToPixels(Dimensions.HeaderControlSectionHeight);
            int verticalPaddingInPixels = (MeasuredHeight - sectionHeight) / 2;
            int horizontalPaddingInPixels = Context.ConvertPointsToPixels(Dimensions.HeaderControlHorizontalPadding);

            // Each ?? is grouped with its panel's width, so a missing panel keeps the padding.
            int leftSectionRight = horizontalPaddingInPixels + (_leftItemsStackPanel?.MeasuredWidth ?? 0);
            _leftItemsStackPanel?.Layout(horizontalPaddingInPixels, verticalPaddingInPixels, leftSectionRight, verticalPaddingInPixels + _leftItemsStackPanel.MeasuredHeight);

            // The right panel is anchored to the right padding edge, growing leftward by its
            // measured width.
            int rightSectionLeft = MeasuredWidth - horizontalPaddingInPixels - (_rightItemsStackPanel?.MeasuredWidth ?? 0);
            _rightItemsStackPanel?.Layout(rightSectionLeft, verticalPaddingInPixels, MeasuredWidth - horizontalPaddingInPixels, verticalPaddingInPixels + _rightItemsStackPanel.MeasuredHeight);

            // The title fills the gap between the panels; at the width used in OnMeasure, these
            // bounds span exactly the width given to it there.
            _captionView?.Layout(leftSectionRight, verticalPaddingInPixels, rightSectionLeft, verticalPaddingInPixels + _captionView.MeasuredHeight);

            // The bar's bottom sits one pixel above the view's bottom, leaving the last row for
            // the border line from OnDraw.
            _progressBarView?.Layout(0, MeasuredHeight - _progressBarView.MeasuredHeight - 1, MeasuredWidth, MeasuredHeight - 1);
        }

        protected override void OnDraw(Canvas canvas)
        {
            // The last pixel row of the canvas holds the one-pixel border.
            int lineY = canvas.Height - 1;
            canvas.DrawLine(0, lineY, canvas.Width, lineY, _bottomBorderPaint);
        }

        /// <summary>
        /// Unmatched item types are filtered out and null actions become an empty sequence; if the
        /// left panel is not captured yet, nothing is built.
        /// </summary>
        private void UpdateLeftViews()
        {
            var items = LeftActions?.Select(CreateItemView).Where(view => view != null) ?? Enumerable.Empty<View>();

            _leftItemsStackPanel?.SetViews(items);
        }

        /// <summary>
        /// Mirrors UpdateLeftViews for the right panel.
        /// </summary>
        private void UpdateRightViews()
        {
            var items = RightActions?.Select(CreateItemView).Where(view => view != null) ?? Enumerable.Empty<View>();

            _rightItemsStackPanel?.SetViews(items);
        }

        /// <summary>
        /// Matching follows case order, so an item implementing several of these interfaces gets
        /// the first matching view; any other type yields null, which callers filter out.
        /// </summary>
        private View CreateItemView(ICrossHeaderActionItem item)
        {
            switch (item)
            {
                case ICrossHeaderDefaultActionItem defaultActionItem:
                    return new HeaderDefaultActionItemView(Context, null, defaultActionItem);
                case ICrossHeaderIconActionItem iconActionItem:
                    return new HeaderIconActionItemView(Context, null, iconActionItem);
                case ICrossHeaderTextActionItem textActionItem:
                    return new HeaderTextActionItemView(Context, null, textActionItem);
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// A header button showing the item's caption as text; the layout is inflated into this view
    /// and its title view is bound once at construction.
    /// </summary>
    public class HeaderDefaultActionItemView : LinearLayout, IBindingOwnerView
    {
        private readonly TextView _buttonView;

        public IMvxBindingContext BindingContext { get; set; }

        public HeaderDefaultActionItemView(Context context, IAttributeSet attrs, ICrossHeaderDefaultActionItem item) : base(context, attrs)
        {
            // Passing this as the root attaches the inflated children here, so the FindViewById
            // below can find the title view.
            Inflate(context, Resource.Layout.Control_Header_DefaultActionItem, this);

            _buttonView = FindViewById<TextView>(Resource.Id.CommandButtonTitle);

            CreateBindings(item);
        }

        private void CreateBindings(ICrossHeaderActionItem item)
        {
            // The bindings below read from this context, which wraps the item as their data
            // source.
            BindingContext = new MvxBindingContext(item);

            var bindingSet = this.CreateBindingSet<HeaderDefaultActionItemView, ICrossHeaderDefaultActionItem>();

            // All bindings are one-way: caption to text, the item's Action to taps, and
            // AccessibilityId to the content description.
            bindingSet.Bind(_buttonView).For(view => view.Text).To(vm => vm.Caption).OneWay();

            bindingSet.Bind(_buttonView).For(@"Click").To(vm => vm.Action).OneWay();

            bindingSet.Bind(this).For(@"ContentDescription").To(vm => vm.AccessibilityId).OneWay();

            bindingSet.Apply();
        }
    }

    /// <summary>
    /// A header button showing the item's icon; the icon binds to this view's own Icon property,
    /// whose setter draws it into the inner image view.
    /// </summary>
    public class HeaderIconActionItemView : LinearLayout, IBindingOwnerView
    {
        private readonly ImageView _iconView;
        private ICrossImage _icon;

        public IMvxBindingContext BindingContext { get; set; }

        public ICrossImage Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;

                // A null icon is stored but leaves the previously drawn image in place.
                _icon?.SetToImageView(_iconView);
            }
        }

        public HeaderIconActionItemView(Context context, IAttributeSet attrs, ICrossHeaderIconActionItem item) : base(context, attrs)
        {
            Inflate(context, Resource.Layout.Control_Header_IconActionItem, this);

            _iconView = FindViewById<ImageView>(Resource.Id.CommandButtonIcon);

            CreateBindings(item);
        }

        private void CreateBindings(ICrossHeaderActionItem item)
        {
            BindingContext = new MvxBindingContext(item);

            var bindingSet = this.CreateBindingSet<HeaderIconActionItemView, ICrossHeaderIconActionItem>();

            bindingSet.Bind(this).For(view => view.Icon).To(vm => vm.Icon).OneWay();

            bindingSet.Bind(_iconView).For(@"Click").To(vm => vm.Action).OneWay();

            bindingSet.Bind(this).For(@"ContentDescription").To(vm => vm.AccessibilityId).OneWay();

            bindingSet.Apply();
        }
    }

    /// <summary>
    /// A header button with a text title, bound like the default button but inflated from a
    /// different layout.
    /// </summary>
    public class HeaderTextActionItemView : LinearLayout, IBindingOwnerView
    {
        private readonly TextView _titleView;

        public IMvxBindingContext BindingContext { get; set; }

        public HeaderTextActionItemView(Context context, IAttributeSet attrs, ICrossHeaderTextActionItem item) : base(context, attrs)
        {
            Inflate(context, Resource.Layout.Control_Header_TextActionItem, this);

            _titleView = FindViewById<TextView>(Resource.Id.CommandButtonTitle);

            CreateBindings(item);
        }

        private void CreateBindings(ICrossHeaderActionItem item)
        {
            BindingContext = new MvxBindingContext(item);

            var bindingSet = this.CreateBindingSet<HeaderTextActionItemView, ICrossHeaderTextActionItem>();

            bindingSet.Bind(_titleView).For(view => view.Text).To(vm => vm.Caption).OneWay();

            bindingSet.Bind(_titleView).For(@"Click").To(vm => vm.Action).OneWay();

            bindingSet.Bind(this).For(@"ContentDescription").To(vm => vm.AccessibilityId).OneWay();

            bindingSet.Apply();
        }
    }
}
