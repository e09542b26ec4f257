/*
 * Shows a block with a list of parents and a message view, for the primary-linked-parents and
 * link-hierarchy widget view models. At construction the layout is inflated and its list and
 * message views are looked up. SetBindings then creates a binding context for the given view
 * model. It binds the block's visibility, state, caption, style and action button, the list's
 * items, item click and radial menu command, and the message text. All of these bindings are
 * one-way.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.View;
using ContextExtensions = DorvaLin.Android.Core.Util.ContextExtensions;

namespace DorvaLin.Android.Core.Views.Widget.Parents
{
	[WidgetViewFor(typeof (PrimaryLinkedParentsListViewModel))]
	[WidgetViewFor(typeof (LinkHierarchyViewModel))]
	public class ParentsListView : BlockView, IBindingOwnerWidgetView
	{
		private ListMessageView _messageView;
		private ParentsListAdaptiveListView _listView;
		private int LayoutId => Resource.Layout.Widget_Parents;
		public LayoutInflater LayoutInflater => LayoutInflater.From(Context);
		public IMvxBindingContext BindingContext { get; set; }

		public ParentsListView(Context context) : base(context)
		{
			SetupView();
		}
		public ParentsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			SetupView();
		}

		private void SetupView()
		{
			// The layout is inflated without attaching it to this view, and it is handed over
			// through SetContentView instead.
			var content = LayoutInflater.Inflate(LayoutId, this, false);

			_listView = content.FindViewById<ParentsListAdaptiveListView>(Resource.Id.listView);
			_messageView = content.FindViewById<ListMessageView>(Resource.Id.listMessage);

			SetContentView(content);
		}

		public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
		{
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
			
			var set = this.CreateBindingSet<ParentsListView, ParentsListViewModelBase>();

			// Visibility goes through the converter named "Visibility", which turns the view model
			// value into an Android view visibility.
			set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility", null).OneWay();
			set.Bind(this).For(view => view.Disabled).To(vm => vm.Disabled).OneWay();
			set.Bind(this).For(view => view.Caption).To(vm => vm.Caption).OneWay();
			set.Bind(this).For(view => view.BlockStyle).To(vm => vm.BlockStyle).OneWay();
			// The target is named by a string, so the compiler does not check it, and a name that
			// matches no target fails only at runtime.
			set.Bind(this).For("BlockActionButton").To(vm => vm.ActionButton).OneWay();

			set.Bind(_listView).For(l => l.ItemsSource).To(vm => vm.Items).OneWay();
			set.Bind(_listView).For(l => l.ItemClick).To(vm => vm.ItemSelectedCommand).OneWay();
			// The radial menu target is also named by a string, so it gets no compile-time check.
			set.Bind(_listView).For("RadialMenuOnList").To(vm => vm.OpenRadialMenuCommand).OneWay();

			set.Bind(_messageView).For(view => view.Message).To(vm => vm.Message).OneWay();

			set.Apply();
		}
	}
}
