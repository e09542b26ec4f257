/*
 * Renders a header toolbar button made of a caption and an icon, and serves two view model types,
 * with its properties driven by the bindings created in SetBindings. SetBindings must run first,
 * because it finds the inflated title and icon children that UpdateIcon, UpdateStyle and Measure
 * use. Setting Icon redraws the image with the current IconTintColor. Changing Highlighted swaps
 * the background, text colour and padding. Measure sums the widths of the visible parts.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Widget.Header;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Widget.Header
{
    [WidgetViewFor(typeof(ToolbarCommandButtonViewModel))]
    [WidgetViewFor(typeof(CustomToolbarButtonViewModel))]
    [InflateWidgetView]
    [Register("dorvaLin.android.core.views.widget.header.ToolbarCommandButtonView")]
    public class ToolbarCommandButtonView
        : LinearLayout,
            IBindingOwnerWidgetView,
            IDefaultHeaderItemView
    {
        public static readonly int LayoutId = Resource.Layout.Widget_Header_ToolbarCommandButton;
        private TextView _titleView;
        private ImageView _iconView;
        /// <summary>
        /// Base horizontal padding in pixels, read once from a dimension resource; UpdateStyle
        /// doubles it for the highlighted style.
        /// </summary>
        private double _horizontalPadding;
        private ICrossImage _icon;
        private bool _highlighted;

        public ToolbarCommandButtonView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            _horizontalPadding = Resources.GetDimensionPixelSize(Resource.Dimension.FormHeaderItemHorizontalPadding);
        }

        public LayoutInflater LayoutInflater => ((Activity)Context).LayoutInflater;
        public IMvxBindingContext BindingContext { get; set; }

        public ICrossImage Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                UpdateIcon();
            }
        }

        /// <summary>
        /// Plain property with no side effect: a changed tint is applied only the next time Icon is
        /// set and UpdateIcon runs.
        /// </summary>
        public Color? IconTintColor { get; set; }

        public bool Highlighted
        {
            get { return _highlighted; }
            set
            {
                // The field starts false, so a first bound value of false does nothing.
                // UpdateStyle runs only when the value really changes, and until then the layout's
                // own background and padding stay.
                if (_highlighted == value)
                {
                    return;
                }

                _highlighted = value;
                UpdateStyle();
            }
        }

        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            if (motionEvent.ActionMasked == MotionEventActions.Down)
            {
                this.ClearKeyboardFocusOnWindowFromView();
            }

            return base.OnTouchEvent(motionEvent);
        }

        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            // The child views are looked up here rather than in the constructor. Every later use
            // of _titleView or _iconView assumes this method has already run.
            _titleView = FindViewById<TextView>(Resource.Id.CommandButtonTitle);
            _iconView = FindViewById<ImageView>(Resource.Id.CommandButtonIcon);
            var set = this.CreateBindingSet<ToolbarCommandButtonView, ToolbarCommandButtonViewModel>();
            set.Bind(this)
                .For(v => v.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility");

            set.Bind(_titleView)
                .For(t => t.Text)
                .To(vm => vm.Caption)
                .OneWay();
            set.Bind(_titleView)
                .For(t => t.Visibility)
                .To(vm => vm.IsCaptionVisible)
                .WithConversion("Visibility");
            // Listed before the Icon binding. The Icon setter reads IconTintColor, so the tint
            // needs to be present by the time the icon arrives.
            set.Bind(this)
                .For(view => view.IconTintColor)
                .To(vm => vm.IconTintColor)
                .OneWay();
            set.Bind(this)
                .For(view => view.Icon)
                .To(vm => vm.Icon)
                .OneWay();
            set.Bind(_iconView)
                .For(v => v.Visibility)
                .To(vm => vm.IsIconVisible)
                .WithConversion("Visibility");
            set.Bind(this)
                .For("Click")
                .To(vm => vm.ExecuteCommand)
                .OneWay();
            set.Bind(this)
                .For(view => view.Highlighted)
                .To(vm => vm.Highlighted)
                .OneWay();
            set.Apply();
        }

        private void UpdateIcon()
        {
            // The image object decodes itself into the ImageView, and the current IconTintColor is
            // carried in the decode options.
            Icon.SetToImageView(_iconView, new CrossBitmapDecodeOptions
            {
                TintColor = IconTintColor
            });
        }

        private void UpdateStyle()
        {
            if (Highlighted)
            {
                // DrawableCompat.Wrap gives a drawable that can be tinted across API levels; a
                // fresh drawable is fetched on each style change.
                Background = AndroidX.Core.Graphics.Drawable.DrawableCompat.Wrap(
                    AndroidX.Core.Content.ContextCompat.GetDrawable(
                        Context,
                        Resource.Drawable.Form_Header_HighlightedItem_Background
                    )
                );
                _titleView.SetTextColor(Colors.FormHeaderHighlightedItemForeground.ToAndroidColor());
                // Highlighted items get twice the base padding on each side; for example, a 12 px
                // dimension gives 24 px left and right. Vertical padding is 0 in both styles.
                SetPadding((int)_horizontalPadding * 2, 0, (int)_horizontalPadding * 2, 0);
            }
            else
            {
                Background = AndroidX.Core.Graphics.Drawable.DrawableCompat.Wrap(
                    AndroidX.Core.Content.ContextCompat.GetDrawable(
                        Context,
                        Resource.Drawable.Form_Header_Item_Background
                    )
                );
                _titleView.SetTextColor(Colors.FormHeaderLink.ToAndroidColor());
                SetPadding((int)_horizontalPadding, 0, (int)_horizontalPadding, 0);
            }
        }

        public DorvaLin.Core.Framework.Widget.WidgetViewModel ItemViewModel =>
            BindingContext?.DataContext as
            DorvaLin.Core.Framework.Widget.WidgetViewModel;

        public double Measure()
        {
            var width = 0.0;
            // Each part counts only while visible. The caption width is truncated to whole pixels
            // and then converted to points.
            if (_titleView.Visibility == ViewStates.Visible)
            {
                width +=
                    Context.ConvertPixelsToPoints((int)_titleView.Paint.MeasureText(_titleView.Text));
            }

            if (_iconView.Visibility == ViewStates.Visible
                && (_iconView.Drawable as BitmapDrawable)?.Bitmap != null)
            {
                width +=
                    Context.ConvertPixelsToPoints(((BitmapDrawable)_iconView.Drawable).Bitmap.Width);
            }

            // Padding is added only when something was measured, so a button with both parts
            // hidden reports 0 rather than bare padding.
            if (width > 0)
            {
                width += PaddingLeft + PaddingRight;
            }

            return width;
        }
    }
}
