/*
 * List view for a command list view model. SetBindings wraps the view model in a binding context
 * and installs a CommandListAdapter for the rows. It then binds the list's items and item-click
 * command to the view model's Commands and CommandSelectedCommand.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Widget.Command;
using DorvaLin.Core.Framework.Widget.View;


namespace DorvaLin.Android.Core.Views.Widget.Internal.CommandList
{
    [WidgetViewFor(typeof(CommandListViewModel))]
    [InflateWidgetView]
    [global::Android.Runtime.Register("dorvaLin.android.core.views.widget.popup.CommandListView")]
    public class CommandListView : BindableListView, IBindingOwnerWidgetView, IMvxLayoutInflater
    {
        public static readonly int LayoutId = Resource.Layout.Widget_Popup_CommandList;
        /// <summary>
        /// Casting Context to Activity means this view must be created with an Activity as its
        /// context, otherwise reading the inflater throws.
        /// </summary>
        public LayoutInflater LayoutInflater => ((Activity)(Context)).LayoutInflater;
        public IMvxBindingContext BindingContext { get; set; }

        public CommandListView(Context context) : base(context)
        {
        }

        public CommandListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CommandListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
        {
            this.BindingContext = new MvxAndroidBindingContext(Context, null, viewModel);

            // The cast throws InvalidCastException if the view model is not a
            // CommandListViewModel. IconsVisible is read only once here, so later changes to it do
            // not reach the adapter.
            var commandListViewModel = (CommandListViewModel) viewModel;

            this.Adapter = new CommandListAdapter(Context, this.BindingContext, commandListViewModel.IconsVisible);

            var set = this.CreateBindingSet<CommandListView, CommandListViewModel>();
            set.Bind(this).For(view => view.ItemsSource).To(vm => vm.Commands).OneWay();
            set.Bind(this).For(view => view.ItemClickCommand).To(vm => vm.CommandSelectedCommand).OneWay();
            set.Apply();
        }
    }
}
