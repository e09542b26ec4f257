/*
 * Shows a selectable list as a frame around a recycler view whose items source, selection command
 * and selections are bound one way from SelectorListViewModel. Nothing is bound until SetBindings
 * creates the binding context from the widget view model. The recycler inflates one item view per
 * row and binds it to its item view model. The item view adds, swaps or removes a left decoration
 * view and shows or hides its icons as those bound values change.
 */
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Selectors;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Android.OS;
using Java.Interop;
using DorvaLin.Android.Core.Rendering.View;
using DorvaLin.Core.DSL.Model.Form;
using View = Android.Views.View;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Android.Core.Views.Widget.Internal.Selectors
{
	[WidgetViewFor(typeof(SelectorListViewModel), FormState.Read, FormStyle.Default)]
	public sealed class SelectorListView : BindingOwnerFrameLayout, IBindingOwnerWidgetView, IScrollableWidgetView
	{
		private readonly SelectorListRecyclerView _recyclerView;

		public SelectorListView(Context context)
			: base(context)
		{
			_recyclerView = new SelectorListRecyclerView(context);
			AddView(_recyclerView);
		}

		public void SetBindings(WidgetViewModel viewModel)
		{
			// The context carries the widget view model that the paths in the set below are read
			// from.
			this.BindingContext = new MvxBindingContext(viewModel);
			var set = this.CreateBindingSet<SelectorListView, SelectorListViewModel>();
			set.Bind(_recyclerView)
				.For(view => view.ItemsSource)
				.To(vm => vm.Items)
				.OneWay();
			set.Bind(_recyclerView)
				.For(view => view.ItemSelectedCommand)
				.To(vm => vm.ItemSelectedCommand)
				.OneWay();

			set.Bind(_recyclerView)
				.For(view => view.Selections)
				.To(vm => vm.Selections)
				.OneWay();
			
			set.Apply();
		}

		/// <summary>
		/// Supplies the row views and their bindings through the two overrides.
		/// </summary>
		private class SelectorListRecyclerView : BindableRecyclerView<SelectorListItemView>
		{
			private readonly LayoutInflater _layoutInflater;

			public SelectorListRecyclerView(Context context) : base(context)
			{
				_layoutInflater = LayoutInflater.From(base.Context);
			}

			protected override SelectorListItemView CreateItemView()
			{
				// Inflated without attaching to the list; the as cast yields null when the
				// layout's root is not a SelectorListItemView.
				var layoutInflation = _layoutInflater.Inflate(Resource.Layout.Widget_Internal_SelectorListItem, this, false);
				return layoutInflation as SelectorListItemView;
			}

			protected override void CreateItemBindings(SelectorListItemView itemView)
			{
				var captionTextView = itemView.FindViewById<TextView>(Resource.Id.caption);
				var descriptionTextView = itemView.FindViewById<TextView>(Resource.Id.description);

				var set = itemView.CreateBindingSet<SelectorListItemView, SelectorListItemViewModel>();
				set.Bind(captionTextView)
					.For(view => view.Text)
					.To(vm => vm.Caption)
					.OneWay();
				set.Bind(descriptionTextView)
					.For(view => view.Text)
					.To(vm => vm.Description)
					.OneWay();
				// The description also drives visibility through the VisibilityString converter,
				// so the view's visibility follows the description text.
				set.Bind(descriptionTextView)
				   .For(view => view.Visibility)
				   .To(vm => vm.Description)
				   .WithConversion("VisibilityString")
				   .OneWay();
				set.Bind(itemView)
					.For(view => view.LeftDecorationRenderer)
					.To(vm => vm.LeftDecorationRenderer)
					.OneWay();
				set.Bind(itemView)
					.For(view => view.Icon)
					.To(vm => vm.Icon)
					.OneWay();
				set.Bind(itemView)
					.For(view => view.RightDecorationIcon)
					.To(vm => vm.RightDecorationIcon)
					.OneWay();
				set.Apply();
			}
		}

        [Register("dorvaLin.android.core.views.widget.internal.selectors.SelectorListItemView")]
		public class SelectorListItemView : BindingOwnerRecyclerItemView
			{
				private RenderableView _leftDecorationRenderableView;
				private ImageView _iconView;
				private ImageView _rightDecorationIconView;
				private IRenderer _leftDecorationRenderer;
				private ICrossImage _icon;
				private ICrossImage _rightDecorationIcon;

				public IRenderer LeftDecorationRenderer
				{
					get { return _leftDecorationRenderer; }
					set
					{
						_leftDecorationRenderer = value;
						UpdateLeftDecoration();
					}
				}

				public ICrossImage Icon
				{
					get { return _icon; }
					set
					{
						_icon = value;
						_iconView = SetImage(Resource.Id.icon, _iconView, _icon);
					}
				}

				public ICrossImage RightDecorationIcon
				{
					get { return _rightDecorationIcon; }
					set
					{
						_rightDecorationIcon = value;
						_rightDecorationIconView = SetImage(Resource.Id.rightDecorationIcon, _rightDecorationIconView, _rightDecorationIcon);
					}
				}

				public SelectorListItemView(Context context) : base(context)
				{
				}

				public SelectorListItemView(Context context, IAttributeSet attrs) : base(context, attrs)
				{
				}

				public SelectorListItemView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
				{
				}

				private ImageView SetImage(int resourceId, ImageView cachedImageView, ICrossImage image)
				{
					// The caller stores the returned view, so the lookup runs once; when the view
					// is absent, null is returned and the next assignment looks again.
					var imageView = cachedImageView ?? FindViewById<ImageView>(resourceId);
					if (imageView == null)
					{
						return null;
					}

					image.SetToImageView(imageView);
					// A null image hides the view with Gone, so it takes no space in the row.
					imageView.Visibility = (image != null) ? ViewStates.Visible : ViewStates.Gone;
					return imageView;
				}

				private void UpdateLeftDecoration()
				{
					var leftDecorationRenderer = _leftDecorationRenderer;
					if (leftDecorationRenderer == null)
					{
						// A null renderer removes the decoration view entirely, and a later
						// renderer creates a new one.
						if (_leftDecorationRenderableView != null)
						{
							RemoveView(_leftDecorationRenderableView);
							_leftDecorationRenderableView = null;
						}
					}
					else
					{
						// Created the first time a renderer arrives and kept while renderers
						// change, so only its Renderer is swapped.
						if (_leftDecorationRenderableView == null)
						{
							_leftDecorationRenderableView = new RenderableView(Context);
							// Index 0 puts the decoration before every other child; it is as wide
							// as its content and as tall as the row.
							AddView(_leftDecorationRenderableView, 0, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));
						}
						_leftDecorationRenderableView.Renderer = leftDecorationRenderer;
					}
				}
			}
	}
}
