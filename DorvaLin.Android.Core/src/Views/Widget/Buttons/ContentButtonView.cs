/*
 * An Android LinearLayout that displays a button's icon and caption for command and popup button
 * view models. SetBindings gives it a binding context over the supplied view model, looks up its
 * two child views and binds them. The layout must already contain the ButtonIcon and ButtonTitle
 * views when SetBindings runs.
 */
using System.Linq.Expressions;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Buttons;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using _Microsoft.Android.Resource.Designer;
using Resource = _Microsoft.Android.Resource.Designer.Resource;

namespace DorvaLin.Android.Core.Views.Widget.Buttons
{
    [WidgetViewForAttribute(typeof(CommandButtonViewModel))]
    [WidgetViewForAttribute(typeof(PopupButtonViewModel))]
    [InflateWidgetView]
    [global::Android.Runtime.Register("dorvaLin.android.core.views.widget.buttons.ContentButtonView")]
    public class ContentButtonView : LinearLayout, IBindingOwnerWidgetView
    {
        /// <summary>
        /// Layout resource for this widget's icon and caption views.
        /// </summary>
        public static readonly int LayoutId = global::_Microsoft.Android.Resource.Designer.Resource.Layout.Widget_Buttons_ContentButton;

        private ImageView _iconView;

        private TextView _captionView;

        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// The cast throws if the view was created with a Context that is not an Activity.
        /// </summary>
        public LayoutInflater LayoutInflater => ((global::Android.App.Activity)Context).LayoutInflater;

        public ContentButtonView(Context context)
            : base(context)
        {

        }

        public ContentButtonView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {

        }

        public ContentButtonView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {

        }

        public ContentButtonView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {

        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // Set before CreateBindingSet, because the set binds against this context; each call
            // replaces it.
            this.BindingContext = new MvxBindingContext(viewModel);

            // Null if the child views have not been inflated yet.
            _iconView = FindViewById<ImageView>(Resource.Id.ButtonIcon);

            _captionView = FindViewById<TextView>(Resource.Id.ButtonTitle);

            {
                // Binding paths are written against IContentButtonViewModel.
                var bindSet = this.CreateBindingSet<ContentButtonView, IContentButtonViewModel>();
                bindSet.Bind(_iconView).For("CrossImage").To(vm => vm.Icon).OneWay();
                // The boolean flag becomes a view visibility through the converter registered as
                // "Visibility".
                bindSet.Bind(_iconView).For(v => v.Visibility).To(vm => vm.IconVisible).WithConversion("Visibility");
                bindSet.Bind(_captionView).For(t => t.Text).To(vm => vm.Caption).OneWay();
                bindSet.Bind(_captionView).For(t => t.Visibility).To(vm => vm.CaptionVisible).WithConversion("Visibility");
                // Binding the Click event runs TapCommand when the whole layout is tapped, not
                // only the icon or text.
                bindSet.Bind(this).For("Click").To(vm => vm.TapCommand).OneWay();
                // No binding takes effect until Apply runs.
                bindSet.Apply();
            }
        }
    }
}
