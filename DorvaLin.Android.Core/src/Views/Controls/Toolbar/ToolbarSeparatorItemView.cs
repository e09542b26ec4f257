/*
 * Draws a thin vertical line between toolbar items and keeps its visibility and content
 * description in step with a toolbar separator item through one-way MvvmCross bindings.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Controls.Toolbar;

namespace DorvaLin.Android.Core.Views.Controls.Toolbar
{
    public class ToolbarSeparatorItemView : View, IBindingOwnerView
    {
        readonly Paint _separatorPaint;
        public ToolbarSeparatorItemView(Context context, ICrossToolbarSeparatorItem item)
            : base(context)
        {
            _separatorPaint = new Paint
            {
                Color = Colors.ToolbarControlBorderColor.ToAndroidColor(),
                StrokeWidth = 1f
            };

            // Makes sure OnDraw is called, since everything this view shows is what OnDraw paints.
            SetWillNotDraw(false);

            CreateBindings(item);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Always 1 by 40 pixels, ignoring the sizes offered by the parent.
            this.SetMeasuredDimension(1, 40);
        }

        protected override void OnDraw(Canvas canvas)
        {
            // The line runs along the left edge from the top to the bottom of the canvas, in the
            // border colour with a 1-pixel stroke.
            canvas.DrawLine(0, 0, 0, canvas.Height, _separatorPaint);
        }

        void CreateBindings(ICrossToolbarSeparatorItem item)
        {
            // The item becomes the data context before the binding set is created, so the bindings
            // below resolve against it. Visible is turned into a view visibility by the converter
            // named Visibility.
            BindingContext = new MvxBindingContext(item);

            var bindings = this.CreateBindingSet<ToolbarSeparatorItemView, ICrossToolbarSeparatorItem>();
            bindings.Bind(this).For(view => view.Visibility).To(vm => vm.Visible).WithConversion("Visibility").OneWay();
            bindings.Bind(this).For("ContentDescription").To(vm => vm.AccessibilityId).OneWay();
            bindings.Apply();
        }

        public IMvxBindingContext BindingContext { get; set; }
    }
}
