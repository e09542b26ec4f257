/*
 * Shows a header title as centered text whose caption, click command, right icon, content and
 * visibility are pushed one way from a TitleViewModel. SetBindings creates the binding context,
 * and ItemViewModel stays null until it has run. Detaching from the window clears those bindings.
 * Bound content sets a minimum width and can attach itself through SetContentView. Measure reports
 * the caption's text width in points.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;

namespace DorvaLin.Android.Core.Views.Widget.Header
{
    [WidgetViewFor(typeof(TitleViewModel))]
    [InflateWidgetView]
    [Register("dorvaLin.android.core.views.widget.header.TitleView")]
    public class TitleView
        : ParentCenteredTextView,
            IBindingOwnerWidgetView,
            IDefaultHeaderItemView
    {
        public static readonly int LayoutId = Resource.Layout.Widget_Header_Title;
        private IDefaultHeaderTitleContent _content;

        public TitleView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// Requires Context to be an Activity; with any other context the cast throws.
        /// </summary>
        public LayoutInflater LayoutInflater => ((Activity)Context).LayoutInflater;
        public IMvxBindingContext BindingContext { get; set; }

        public IDefaultHeaderTitleContent Content
        {
            get { return _content; }
            // A null value is stored, but the previous minimum width stays in place because
            // SetMinWidth runs only for non-null content. MinWidth is in points and is converted
            // to pixels here.
            set
            {
                _content = value;
                if (_content != null)
                {
                    SetMinWidth(Context.ConvertPointsToPixels(_content.MinWidth));
                }
            }
        }

        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            // The binding context holds the given view model as its DataContext, which
            // ItemViewModel later reads back.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<TitleView, TitleViewModel>();
            set.Bind(this)
                .For(view => view.Text)
                .To(vm => vm.Caption)
                .OneWay();
            set.Bind(this)
                .For("Click")
                .To(vm => vm.TapCommand)
                .OneWay();
            set.Bind(this)
                .For(view => view.RightIcon)
                .To(vm => vm.RightIcon)
                .OneWay();
            set.Bind(this)
                .For(view => view.RightIconVisible)
                .To(vm => vm.RightIconVisible)
                .OneWay();
            set.Bind(this)
                .For(view => view.Content)
                .To(vm => vm.Content)
                .OneWay();
            set.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility).WithConversion("Visibility")
                .OneWay();
            set.Apply();
        }

        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            // Only the first finger-down of a gesture clears focus. The event then goes to the
            // base handler unchanged, so click handling still happens.
            if (motionEvent.ActionMasked == MotionEventActions.Down)
            {
                this.ClearKeyboardFocusOnWindowFromView();
            }

            return base.OnTouchEvent(motionEvent);
        }

        protected override void OnDetachedFromWindow()
        {
            // The null check covers a view detached before SetBindings ran. Clearing stops the
            // view model from updating a view that has been detached.
            BindingContext?.ClearAllBindings();
            base.OnDetachedFromWindow();
        }

        public void SetContentView()
        {
            Content?.SetView(this);
        }

        public DorvaLin.Core.Framework.Widget.WidgetViewModel ItemViewModel =>
            BindingContext?.DataContext as
            DorvaLin.Core.Framework.Widget.WidgetViewModel;

        public double Measure()
        {
            // MeasureText returns a float pixel width that is truncated to int before conversion,
            // so a 99.7 px caption counts as 99 px.
            return
                Context.ConvertPixelsToPoints(
                    (int)Paint.MeasureText(Text)
                );
        }
    }
}
