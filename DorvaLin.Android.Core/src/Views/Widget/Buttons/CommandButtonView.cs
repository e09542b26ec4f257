/*
 * Builds a tappable button from an inflated layout that holds an icon image and a caption.
 * SetBindings first finds the icon and caption child views, then binds them and the button to a
 * CommandButtonViewModel: icon name, icon and caption visibility, caption text and the tap
 * command. Each time the bound Icon name changes, the setter looks up the matching drawable and
 * shows it in the icon child. The WidgetViewFor attribute ties this view to CommandButtonViewModel
 * in the Read state with the Default style.
 */
using Android.Content;
using Android.Util;
using Android.Runtime;
using DorvaLin.Android.Core.Views.Bindable;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.DSL.ViewModel.Widget.Buttons;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Android.Core.Util;

namespace DorvaLin.Android.Core.Views.Widget.Buttons
{
    [WidgetViewFor(typeof(CommandButtonViewModel), FormState.Read, FormStyle.Default)]
    [InflateWidgetView]
    [Register("dorvaLin.android.core.views.widget.buttons.CommandButtonView")]
    public class CommandButtonView : LinearLayout, IBindingOwnerWidgetView
    {
        /// <summary>
        /// Layout resource for the button, exposed so that code outside this class can inflate it.
        /// </summary>
        public static readonly int LayoutId = Resource.Layout.Widget_Buttons_CommandButton;

        /// <summary>
        /// These children are null until SetBindings finds them, and UpdateIcon writes to
        /// _iconView.
        /// </summary>
        private ImageView _iconView;
        private TextView _captionView;

        private string _icon;

        public LayoutInflater LayoutInflater
        {
            // The cast requires the view's Context to be an Activity; any other Context throws
            // InvalidCastException here.
            get { return ((global::Android.App.Activity)Context).LayoutInflater;  }
        }
        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Holds a drawable name, not a resource id; the setter turns it into an image right away.
        /// </summary>
        public string Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
                UpdateIcon();
            }
        }

        public CommandButtonView(Context context) : base(context)
        {
        }

        public CommandButtonView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CommandButtonView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public CommandButtonView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) :
            base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// The parameter is typed as the base WidgetViewModel, but the binding set expects a
        /// CommandButtonViewModel, so the paths only resolve for that type.
        /// </summary>
        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxBindingContext(viewModel);

            // The child views must be found before Apply, because the Icon binding can call
            // UpdateIcon, which needs _iconView.
            _iconView = FindViewById<ImageView>(Resource.Id.CommandButtonIcon);
            _captionView = FindViewById<TextView>(Resource.Id.CommandButtonTitle);

            var bindingSet = this.CreateBindingSet<CommandButtonView, CommandButtonViewModel>();

            // No mode is given here, so the binding uses the default mode.
            bindingSet.Bind(this).For(view => view.Icon).To(vm => vm.Icon);
            // IconVisible and CaptionVisible reach the views through the "Visibility" converter.
            bindingSet.Bind(_iconView).For(v => v.Visibility).To(vm => vm.IconVisible).WithConversion("Visibility");
            bindingSet.Bind(_captionView).For(t => t.Text).To(vm => vm.Caption).OneWay();
            bindingSet.Bind(_captionView).For(t => t.Visibility).To(vm => vm.CaptionVisible).WithConversion("Visibility");
            bindingSet.Bind(this).For("Click").To(vm => vm.TapCommand).OneWay();

            bindingSet.Apply();
        }

        private void UpdateIcon()
        {
            // A null or empty name leaves the last icon shown rather than clearing it.
            if (string.IsNullOrEmpty(Icon))
            {
                return;
            }

            // Looks up the drawable's resource id from its name through the Context extension.
            var icon = Context.GetDrawableId(Icon);
            _iconView.SetImageResource(icon);
        }
    }
}
