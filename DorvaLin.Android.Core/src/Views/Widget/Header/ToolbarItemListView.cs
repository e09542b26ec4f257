/*
 * Shows a header toolbar entry with a caption and an icon, bound to a ToolbarItemListViewModel for
 * text, image, visibility and click command. The visibility bindings go through the "Visibility"
 * converter without an explicit mode. SetBindings both creates the binding context and finds the
 * two child views, so it must run before Measure. Measure adds up the visible caption and bitmap
 * widths in points.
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
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Widget.Header
{
    [WidgetViewFor(typeof(ToolbarItemListViewModel))]
    [InflateWidgetView]
    [Register("dorvaLin.android.core.views.widget.header.ToolbarItemListView")]
    public class ToolbarItemListView
        : LinearLayout,
            IBindingOwnerWidgetView,
            IDefaultHeaderItemView
    {
        public static readonly int LayoutId = Resource.Layout.Widget_Header_ToolbarItemList;

        private TextView _titleView;
        private ImageView _iconView;

        public ToolbarItemListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public LayoutInflater LayoutInflater => ((Activity)Context).LayoutInflater;
        public IMvxBindingContext BindingContext { get; set; }

        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            // The children are found only here; Measure dereferences them, so calling Measure
            // before SetBindings throws.
            _titleView = FindViewById<TextView>(Resource.Id.ToolbarItemListTitle);
            _iconView = FindViewById<ImageView>(Resource.Id.ToolbarItemListIcon);
            var set = this.CreateBindingSet<ToolbarItemListView, ToolbarItemListViewModel>();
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
            // Unlike the caption, the icon is bound through the named target "CrossImage" on the
            // ImageView rather than through a property of this view. No tint or highlight handling
            // is involved.
            set.Bind(_iconView)
                .For("CrossImage")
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
            set.Apply();
        }

        public DorvaLin.Core.Framework.Widget.WidgetViewModel ItemViewModel =>
            BindingContext?.DataContext as
            DorvaLin.Core.Framework.Widget.WidgetViewModel;

        public double Measure()
        {
            var width = 0.0;
            // For example, a visible caption with a hidden icon yields the caption width plus
            // padding. With neither part visible, the result stays 0 and padding is skipped.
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

            if (width > 0)
            {
                width += PaddingLeft + PaddingRight;
            }

            return width;
        }
    }
}
