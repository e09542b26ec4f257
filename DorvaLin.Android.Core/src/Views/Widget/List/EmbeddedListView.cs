/*
 * Builds a list widget inside a block view and wires it to an EmbeddedListViewModel through
 * MvvmCross bindings. Each constructor calls SetupView, which inflates the layout and keeps the
 * list and message views. SetBindings has to run after that, because it binds those two views. The
 * bindings carry the items, item taps, the radial menu command and the choice mode to the list.
 * They carry the message to the message view, and visibility, caption, style, action button and
 * disabled state to the block itself.
 */
using Android.Content;
using DorvaLin.Android.Core.Util;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

namespace DorvaLin.Android.Core.Views.Widget.List
{
	/// <summary>
	/// The attribute ties this view to EmbeddedListViewModel, the same type SetBindings casts its
	/// binding set to.
	/// </summary>
	[WidgetViewFor(typeof(EmbeddedListViewModel))]
	public class EmbeddedListView : BlockView, IBindingOwnerWidgetView
	{
		protected MassDataAdaptiveListView ListView { get; private set; }
		private ListMessageView _messageView;
		/// <summary>
		/// A subclass can supply another layout, but that layout still needs the listView and
		/// listMessage ids, or both lookups return null.
		/// </summary>
		protected virtual int LayoutId { get { return Resource.Layout.Widget_List_EmbeddedList;}}

		public EmbeddedListView(Context context) : base(context)
		{
			SetupView();
		}

		public EmbeddedListView(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
			SetupView();
		}

		private void SetupView()
		{
			// It is inflated with attachToRoot false, so this is used only for layout params, and
			// the content is attached once through SetContentView.
			View content = this.LayoutInflater.Inflate(LayoutId, this, false);
			ListView = content.FindViewById<MassDataAdaptiveListView>(Resource.Id.listView);
			_messageView = content.FindViewById<ListMessageView>(Resource.Id.listMessage);

			SetContentView(content);
		}

		public void SetBindings(WidgetViewModel viewModel)
		{
			// The context is set first, because the binding set created next resolves its source
			// paths against viewModel through this owner.
			this.BindingContext = new MvxAndroidBindingContext(this.Context, this, viewModel);

			var bindingSet = this.CreateBindingSet<EmbeddedListView, EmbeddedListViewModel>();
			
			bindingSet.Bind(this)
				.For(view => view.Visibility)
				.To(vm => vm.Visibility)
				.WithConversion("Visibility")
				.OneWay();
			
			// The Items collection feeds the adapter, and a tapped item is passed to the
			// ItemSelected command.
			bindingSet.Bind(this.ListView).For(l => l.ItemsSource).To(vm => vm.Items);
			bindingSet.Bind(this.ListView).For(l => l.ItemClick).To(vm => vm.ItemSelected);
			// This target is given by name, so the string must match a custom binding registered
			// under that name.
			bindingSet.Bind(this.ListView)
				.For("RadialMenuOnList")
				.To(vm => vm.OpenRadialMenuCommand)
				.OneWay();
			// The bool KeepSelectionHighlighted becomes a ChoiceMode value through the
			// BooleanChoiceMode converter.
			bindingSet.Bind(this.ListView)
				.For(l => l.ChoiceMode)
				.To(vm => vm.KeepSelectionHighlighted)
				.WithConversion("BooleanChoiceMode")
				.OneWay();
			
			bindingSet.Bind(this).For(view => view.Caption).To(vm => vm.Caption);
			bindingSet.Bind(this).For(view => view.CaptionTapCommand).To(vm => vm.SelectSectionCommand).OneWay();
			bindingSet.Bind(this).For(view => view.BlockStyle).To(vm => vm.BlockStyle).OneWay();
			bindingSet.Bind(this).For("BlockActionButton").To(vm => vm.ActionButton).OneWay();

			bindingSet.Bind(_messageView).For(view => view.Message).To(vm => vm.Message).OneWay();
			bindingSet.Bind(this).For(view => view.Disabled).To(vm => vm.Disabled).OneWay();

			// None of the bindings above take effect until Apply is called.
			bindingSet.Apply();
		}

		public LayoutInflater LayoutInflater
		{
			// A new inflater is obtained from the view's context on each access.
			get { return LayoutInflater.From(this.Context); }
		}

		public IMvxBindingContext BindingContext { get; set; }
	}
}
