/*
 * Shows a caption above an image with optional change and delete buttons, all driven by an
 * ImageFieldViewModel through MvvmCross one-way bindings. SetBindings must run first: it creates
 * the binding context, finds the child views and applies the bindings, and the icon setters write
 * into views found there. Assigning Image starts a background load of the drawable; the loaded
 * item goes to ImageLoadedCommand, then the drawable is shown. The nested ImageAndActionsView
 * measures and positions the image and a column of action buttons to its right.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using VelreRa.Extensions;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Field.Read
{
	[InflateWidgetView]
	[WidgetViewFor(typeof(ImageFieldViewModel))]
	[Register("dorvaLin.android.core.views.widget.field.ImageFieldView")]
	public sealed class ImageFieldView : BindingOwnerLinearLayout, IBindingOwnerWidgetView
	{
		public static readonly int LayoutId = Resource.Layout.Widget_Field_ImageField;

		/// <summary>
		/// Found in SetBindings; null until then.
		/// </summary>
		private TextView _captionView;
		private ImageAndActionsView _imageAndActionsView;

		private ICrossImage _image;
		private ICrossImage _changeIcon;
		private ICrossImage _deleteIcon;

		/// <summary>
		/// Each set starts a new load without waiting for it, so the setter returns at once and the
		/// old drawable stays visible until the load ends.
		/// </summary>
		public ICrossImage Image
		{
			get => _image;
			set
			{
				_image = value;
				
				UpdateImageAsync().Forget();
			}
		}

		/// <summary>
		/// Bound from the view model and run after every completed image load, with the loaded item
		/// as its parameter.
		/// </summary>
		public System.Windows.Input.ICommand ImageLoadedCommand { get; set; }

		public ICrossImage ChangeIcon
		{
			get => _changeIcon;
			set
			{
				_changeIcon = value;
				
				// Uses _imageAndActionsView, so this setter only works once SetBindings has looked
				// it up; a null icon leaves whatever drawable the button already shows.
				_changeIcon?.SetToImageView(_imageAndActionsView.ChangeIcon);
			}
		}

		public ICrossImage DeleteIcon
		{
			get => _deleteIcon;
			set
			{
				_deleteIcon = value;
				
				_deleteIcon?.SetToImageView(_imageAndActionsView.DeleteIcon);
			}
		}

		public ImageFieldView(Context context) : base(context)
		{
		}

		public ImageFieldView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public ImageFieldView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		/// <summary>
		/// The order matters: the binding context and the child lookups have to exist before the
		/// set is built. Apply then pushes current view-model values, which runs the Image,
		/// ChangeIcon and DeleteIcon setters above.
		/// </summary>
		public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
		{
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

			_captionView = FindViewById<TextView>(Resource.Id.imageFieldCaption);

			_imageAndActionsView = FindViewById<ImageAndActionsView>(Resource.Id.imageFieldImageAndActions);

			var set = this.CreateBindingSet<ImageFieldView, ImageFieldViewModel>();

			set.Bind(_captionView).For(view => view.Text).To(vm => vm.Caption).OneWay();

			set.Bind(_captionView)
				.For(view => view.Visibility)
				.To(vm => vm.ShowCaption)
				.WithConversion("Visibility")
				.OneWay();

			set.Bind(this)
				.For(view => view.Visibility)
				.To(vm => vm.Visibility)
				.WithConversion("Visibility")
				.OneWay();

			set.Bind(this)
				.For(view => view.ImageLoadedCommand)
				.To(vm => vm.ImageLoadedCommand)
				.OneWay();

			set.Bind(this)
				.For(view => view.Image)
				.To(vm => vm.Image)
				.OneWay();

			// Gives the image a maximum height; left null, the image keeps its own aspect-derived
			// height (see OnMeasure).
			set.Bind(_imageAndActionsView)
				.For(view => view.ImageHeight)
				.To(vm => vm.Height)
				.OneWay();

			// Tapping the change button runs ChangeImageCommand, and the delete button below works
			// the same way with DeleteImageCommand.
			set.Bind(_imageAndActionsView.ChangeIcon).For("Click")
				.To(vm => vm.ChangeImageCommand)
				.OneWay();

			set.Bind(_imageAndActionsView.ChangeIcon)
				.For(view => view.Visibility)
				.To(vm => vm.ChangeButtonVisible)
				.WithConversion("Visibility")
				.OneWay();

			set.Bind(this)
				.For(view => view.ChangeIcon)
				.To(vm => vm.ChangeIcon)
				.OneWay();

			set.Bind(_imageAndActionsView.DeleteIcon).For("Click")
				.To(vm => vm.DeleteImageCommand)
				.OneWay();

			set.Bind(_imageAndActionsView.DeleteIcon)
				.For(view => view.Visibility)
				.To(vm => vm.DeleteButtonVisible)
				.WithConversion("Visibility")
				.OneWay();

			set.Bind(this)
				.For(view => view.DeleteIcon)
				.To(vm => vm.DeleteIcon)
				.OneWay();

			set.Apply();
		}

		/// <summary>
		/// The command runs before the drawable is set, so anything it does happens while the
		/// previous image is still shown.
		/// </summary>
		private async Task UpdateImageAsync()
		{
			var (drawable, imageItem) = await Image.GetDrawableWithLoadedItemAsync();
			
			ImageLoadedCommand?.Execute(imageItem);
			_imageAndActionsView.Image.SetImageDrawable(drawable);
		}

		/// <summary>
		/// Custom ViewGroup holding the image and the two action buttons. It builds its own
		/// children rather than inflating them, and does its own measure and layout.
		/// </summary>
		[Register("dorvaLin.android.core.views.widget.field.ImageAndActionsView")]
		public class ImageAndActionsView : ViewGroup
		{
			public ImageView Image { get; private set; }

			public CrossDimension? ImageHeight { get; set; }

			public ImageView ChangeIcon { get; private set; }

			public ImageView DeleteIcon { get; private set; }

			public ImageAndActionsView(Context context) : base(context)
			{
				SetupViews();
			}

			public ImageAndActionsView(Context context, IAttributeSet attrs) : base(context, attrs)
			{
				SetupViews();
			}

			public ImageAndActionsView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
			{
				SetupViews();
			}

			/// <summary>
			/// FitCenter with AdjustViewBounds lets the image keep its aspect ratio and, when its
			/// height is not fixed, size itself to it.
			/// </summary>
			private void SetupViews()
			{
				Image = new ImageView(Context);
				Image.SetScaleType(ImageView.ScaleType.FitCenter);
				Image.SetAdjustViewBounds(true);

				ChangeIcon = CreateActionIcon();
				DeleteIcon = CreateActionIcon();

				AddView(Image);
				AddView(ChangeIcon);
				AddView(DeleteIcon);
			}

			/// <summary>
			/// Both buttons share this setup: padded and centred without scaling. OnMeasure gives
			/// them a fixed square size.
			/// </summary>
			private ImageView CreateActionIcon()
			{
				var icon = new ImageView(Context);
				icon.SetPadding(Dimensions.ImageWidgetButtonIconPadding);
				icon.SetScaleType(ImageView.ScaleType.Center);

				return icon;
			}

			/// <summary>
			/// Width comes from the parent; height is the taller of the image and the button
			/// column, plus a fixed gap and vertical padding.
			/// </summary>
			protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
			{
				// With no width constraint there is nothing to fit the image to, so the view
				// reports zero size.
				if (MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified)
				{
					SetMeasuredDimension(0, 0);

					return;
				}

				var widthSize = MeasureSpec.GetSize(widthMeasureSpec);

				var contentWidth = widthSize - PaddingLeft - PaddingRight;

				var imageWidth = contentWidth;
				var actionIconButtonSize = Context.ConvertPointsToPixels(Dimensions.ImageWidgetButtonSize);

				// One button width and the spacing are taken off the image width if either button
				// is not Gone; Invisible buttons still keep their space.
				if (ChangeIcon.Visibility != ViewStates.Gone || DeleteIcon.Visibility != ViewStates.Gone)
				{
					imageWidth = contentWidth - actionIconButtonSize - Context.ConvertPointsToPixels(Dimensions.ImageWidgetImageAndControlsSpacing);
				}

				// With a maximum height the image is scaled to fit both limits. For example, an
				// 880 px width, a 400 px height and a 200×100 drawable give min(4.4, 4) = 4, so
				// the image is measured at exactly 800×400.
				if (ImageHeight.HasValue)
				{
					var drawableWidth = Image.Drawable?.IntrinsicWidth ?? 0;
					var drawableHeight = Image.Drawable?.IntrinsicHeight ?? 0;

					if (imageWidth > 0 && drawableWidth > 0 && drawableHeight > 0)
					{
						var imageMaxHeight = ImageHeight.Value.ToNativeDimension(Context);
						
						var scaleFactor = Math.Min(imageWidth / (float) drawableWidth, imageMaxHeight / (float) drawableHeight);

						var imageScaledWidth = (int) (drawableWidth * scaleFactor);
						var imageScaledHeight = (int) (drawableHeight * scaleFactor);

						Image.Measure(MeasureSpec.MakeMeasureSpec(imageScaledWidth, MeasureSpecMode.Exactly),
							MeasureSpec.MakeMeasureSpec(imageScaledHeight, MeasureSpecMode.Exactly));
					}
					else
					{
						// With no drawable, a zero or negative width, or a zero-sized drawable,
						// the image is measured at zero width.
						Image.Measure(MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Exactly),
							MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.AtMost));
					}
				}
				else
				{
					// Without a maximum height the image fills the width and may choose any
					// height.
					Image.Measure(MeasureSpec.MakeMeasureSpec(imageWidth, MeasureSpecMode.Exactly),
						MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
				}

				// This sums the button heights, because the buttons stack
				// vertically. It is used as the column height below.
				var actionIconsColumnHeight = 0;

				// Each visible button is a fixed square, and they stack, so the column height is
				// one or two button sizes.
				if (ChangeIcon.Visibility != ViewStates.Gone)
				{
					ChangeIcon.Measure(MeasureSpec.MakeMeasureSpec(actionIconButtonSize, MeasureSpecMode.Exactly),
						MeasureSpec.MakeMeasureSpec(actionIconButtonSize, MeasureSpecMode.Exactly));

					actionIconsColumnHeight += actionIconButtonSize;
				}

				if (DeleteIcon.Visibility != ViewStates.Gone)
				{
					DeleteIcon.Measure(MeasureSpec.MakeMeasureSpec(actionIconButtonSize, MeasureSpecMode.Exactly),
						MeasureSpec.MakeMeasureSpec(actionIconButtonSize, MeasureSpecMode.Exactly));

					actionIconsColumnHeight += actionIconButtonSize;
				}

				var measuredHeight = Math.Max(Image.MeasuredHeight, actionIconsColumnHeight) +
					Context.ConvertPointsToPixels(Dimensions.SpaceBetweenItems) +
					PaddingTop + PaddingBottom;

				SetMeasuredDimension(widthSize, measuredHeight);
			}

			/// <summary>
			/// The image sits at the top-left padding corner. The buttons go to its right after the
			/// spacing, with the first visible one at the top padding and the next directly below
			/// it.
			/// </summary>
			protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
			{
				Image.Layout(PaddingLeft, PaddingTop, PaddingLeft + Image.MeasuredWidth, PaddingTop + Image.MeasuredHeight);

				// controlsLeft holds the vertical position and controlsTop the horizontal one, and
				// the Layout calls below pass them in that order.
				var controlsLeft = PaddingTop;
				var controlsTop = PaddingLeft + Image.MeasuredWidth + Context.ConvertPointsToPixels(Dimensions.ImageWidgetImageAndControlsSpacing);

				if (ChangeIcon.Visibility != ViewStates.Gone)
				{
					ChangeIcon.Layout(controlsTop, controlsLeft, controlsTop + ChangeIcon.MeasuredWidth, controlsLeft + ChangeIcon.MeasuredHeight);
					
					controlsLeft += ChangeIcon.MeasuredHeight;
				}

				if (DeleteIcon.Visibility != ViewStates.Gone)
				{
					DeleteIcon.Layout(controlsTop, controlsLeft, controlsTop + DeleteIcon.MeasuredWidth, controlsLeft + DeleteIcon.MeasuredHeight);
				}
			}
		}
	}
}
