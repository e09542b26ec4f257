/*
 * Shows one section of the external permission list in edit mode, with a caption, a watermark
 * caption for the empty case, a rendered item area and an edit button. OnFinishInflate gives the
 * item area its renderer. CreateBindings then looks up the other child views and binds caption,
 * item presence, enabled and editable state and the edit command from an
 * ExternalPermissionListEditSectionViewModel. The property setters apply state straight to the
 * child views, so they only change views already looked up. Bindings are cleared when the view is
 * disposed.
 */
using Android.Content;
using Android.Graphics;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Rendering.Renderers;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Lists;
using DorvaLin.Android.Core.Rendering.View;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using AndroidX.ConstraintLayout.Widget;
using View = Android.Views.View;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Permissions.External.Lists
{
	[global::Android.Runtime.Register("dorvaLin.android.core.views.widget.permissions.external.lists.ExternalPermissionListEditSectionView")]
	public class ExternalPermissionListEditSectionView: ConstraintLayout, IBindingOwnerAdapterItem
	{
		/// <summary>
		/// Created with the view and kept for its whole lifetime; the BindingContext setter ignores
		/// assignments, so this instance is never replaced.
		/// </summary>
		private readonly IMvxBindingContext _bindingContext = new MvxBindingContext();

		private TextView _captionView;
		private TextView _captionWatermarkView;
		private BindableRenderableView _itemRenderableView;
		private ImageView _editButtonView;
		private InputLineView _inputLineView;

		public IMvxBindingContext BindingContext
		{
			get => _bindingContext;
			set { }
		}

		public object DataContext
		{
			get => BindingContext.DataContext;
			set => BindingContext.DataContext = value;
		}

		private bool _hasItems;
		/// <summary>
		/// Swaps caption and watermark: with items, the item area and caption show and the
		/// watermark is hidden; without items it is the reverse. Invisible rather than Gone keeps
		/// the hidden views' space in the layout.
		/// </summary>
		public bool HasItems
		{
			get => _hasItems;

			set
			{
				_hasItems = value;

				if (_itemRenderableView != null)
					_itemRenderableView.Visibility = _hasItems ? ViewStates.Visible : ViewStates.Invisible;
				if (_captionView != null)
					_captionView.Visibility = _hasItems ? ViewStates.Visible : ViewStates.Invisible;
				if (_captionWatermarkView != null)
					_captionWatermarkView.Visibility = _hasItems ? ViewStates.Invisible : ViewStates.Visible;
			}
		}

		private bool _isEnabled = true;
		public bool IsEnabled
		{
			get => _isEnabled;

			set
			{
				_isEnabled = value;

				// A null filter clears the disabled tint from the edit button.
				if (value)
				{
					_editButtonView?.SetColorFilter(null);
				}
				else
				{
					_editButtonView?.SetColorFilter(Colors.FieldWidgetActionButtonDisabledTintColor.ToAndroidColor());
				}

				// Disabled content is dimmed to 40% opacity rather than hidden, and the input line
				// is disabled with it.
				if (_itemRenderableView != null)
					_itemRenderableView.Alpha = _isEnabled ? 1f : 0.4f;
				if (_inputLineView != null)
					_inputLineView.Enabled = _isEnabled;
			}
		}

		public bool Editable
		{
			// Read back from the button itself, so it is false while the button is not yet looked
			// up or is hidden.
			get => _editButtonView?.Visibility == ViewStates.Visible;

			set
			{
				// Gone rather than Invisible, so a hidden button frees its space.
				if (_editButtonView != null)
					_editButtonView.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		public ExternalPermissionListEditSectionView(Context context) : base(context)
		{
		}

		public ExternalPermissionListEditSectionView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public ExternalPermissionListEditSectionView(Context context, IAttributeSet attrs, int defStyleAttr) : base(
			context, attrs, defStyleAttr)
		{
		}

		protected override void OnFinishInflate()
		{
			base.OnFinishInflate();

			// The item area is looked up here, at inflation, so its renderer is in place before
			// CreateBindings attaches it to the binding context; the other child views are only
			// looked up in CreateBindings.
			_itemRenderableView = FindViewById<BindableRenderableView>(Resource.Id.itemContainer);

			if (_itemRenderableView != null)
				_itemRenderableView.Renderer = new ExternalPermissionListEditSectionRenderer()
				{
					PaddingTop = 2,
					PaddingBottom = 4,
				};
		}

		/// <summary>
		/// Must run after inflation; the owning list calls it from CreateItemBindings.
		/// </summary>
		public void CreateBindings()
		{
			_captionView = FindViewById<TextView>(Resource.Id.caption);
			_captionWatermarkView = FindViewById<TextView>(Resource.Id.captionWatermark);
			_editButtonView = FindViewById<ImageView>(Resource.Id.editButton);
			_inputLineView = FindViewById<InputLineView>(Resource.Id.inputLine);

			var bindingSet = this.CreateBindingSet<ExternalPermissionListEditSectionView, ExternalPermissionListEditSectionViewModel>();

			bindingSet.Bind(_captionView)
				.For(view => view.Text)
				.To(vm => vm.Caption)
				.OneWay();

			// The watermark shows the same caption text, so the section keeps its title while it
			// has no items.
			bindingSet.Bind(_captionWatermarkView)
				.For(view => view.Text)
				.To(vm => vm.Caption)
				.OneWay();

			bindingSet.Bind(this)
				.For(view => view.HasItems)
				.To(vm => vm.HasItems)
				.OneWay();

			bindingSet.Bind(this)
				.For(view => view.IsEnabled)
				.To(vm => vm.Enabled)
				.OneWay();

			bindingSet.Bind(this)
				.For(view => view.Editable)
				.To(vm => vm.Editable)
				.OneWay();

			// The whole section, not only the edit button, raises EditCommand on click.
			bindingSet.Bind(this)
				.For(nameof(Click))
				.To(vm => vm.EditCommand)
				.OneWay();

			bindingSet.Apply();

			// Hands the item area this section's binding context, after the section's own bindings
			// are applied.
			_itemRenderableView?.AttachToBindingContext(BindingContext);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Bindings are cleared only on an explicit dispose, not when disposing is false.
				BindingContext?.ClearAllBindings();
			}

			base.Dispose(disposing);
		}
	}
}
