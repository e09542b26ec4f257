/*
 * Block widget that shows an embedded mass-data list with a message line under a caption. The
 * WidgetViewFor attributes link it to three list view models. Both constructors call SetupView,
 * which inflates the layout and stores the list and message views. SetBindings, called later with
 * a view model, binds those views and the block's own properties. It binds through
 * IMassDataListWithActionsViewModel, so the view model passed in must expose that interface's
 * property names.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Distribution;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.List
{
    [WidgetViewFor(typeof(BirthdayListViewModel))]
    [WidgetViewFor(typeof(DistributionContactListViewModel))]
    [WidgetViewFor(typeof(DistributionListViewModel))]
    public sealed class MassDataListWithActionsView : BlockView, IBindingOwnerWidgetView
    {
        /// <summary>
        /// The two child views are set in SetupView and used by SetBindings, so SetupView must run
        /// before any binding.
        /// </summary>
        private ListMessageView _messageView;
        private MassDataAdaptiveListView _listView;
        
        public MassDataListWithActionsView(Context context) : base(context)
        {
            SetupView();
        }

        public MassDataListWithActionsView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            SetupView();
        }

        private void SetupView()
        {
            // The layout is inflated unattached (attachToRoot false) and then handed to
            // SetContentView, which places it in the block.
            View view = LayoutInflater.Inflate(Resource.Layout.Widget_List_EmbeddedList, this, false);
            _listView = view.FindViewById<MassDataAdaptiveListView>(Resource.Id.listView);
            _messageView = view.FindViewById<ListMessageView>(Resource.Id.listMessage);
            
            SetContentView(view);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // The view model becomes the binding source. Each call replaces BindingContext, and
            // the set created next uses it.
            BindingContext = new MvxAndroidBindingContext(this.Context, this, viewModel);
            MvxFluentBindingDescriptionSet<MassDataListWithActionsView, IMassDataListWithActionsViewModel> set = this.CreateBindingSet<MassDataListWithActionsView, IMassDataListWithActionsViewModel>();
            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();

            // No mode is given for ItemsSource or ItemClick, so the library's default mode
            // applies.
            set.Bind(_listView).For(l => l.ItemsSource).To(vm => vm.Items);
            set.Bind(_listView).For(l => l.ItemClick).To(vm => vm.ItemSelected);
            // Long-press radial menu support is bound through the custom "RadialMenuOnList"
            // target.
            set.Bind(_listView).For("RadialMenuOnList").To(vm => vm.OpenRadialMenuCommand).OneWay();
            
            set.Bind(this).For(view => view.Caption).To(vm => vm.Caption);
            set.Bind(this).For(view => view.BlockStyle).To(vm => vm.BlockStyle).OneWay();
            // BlockActionButton is a custom target on the block, updated one way from
            // ActionButton.
            set.Bind(this).For("BlockActionButton").To(vm => vm.ActionButton).OneWay();

            set.Bind(_messageView).For(view => view.Message).To(vm => vm.Message).OneWay();
            // Disabled and Message are one-way, so changes in the view never write back to the
            // view model.
            set.Bind(this).For(view => view.Disabled).To(vm => vm.Disabled).OneWay();

            set.Apply();

        }

        /// <summary>
        /// Each access creates a LayoutInflater from the current context; no instance is cached.
        /// </summary>
        public LayoutInflater LayoutInflater => LayoutInflater.From(base.Context);

        public IMvxBindingContext BindingContext { get; set; }
    }

}
