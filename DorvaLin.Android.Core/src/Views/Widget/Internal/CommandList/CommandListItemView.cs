/*
 * Lays out one command list row by hand: an optional left icon, a main text with an optional
 * subtext under it, and an optional right icon, in a row of fixed height. OnFinishInflate caches
 * the four child views from the inflated layout, so the properties and both layout passes need
 * inflation to have happened first. OnMeasure takes width away from the texts for each icon that
 * has a width, and OnLayout places the children by the same spacing rules. Bindings owned by the
 * row are cleared when it is disposed.
 */
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Imaging;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Java.Interop;

namespace DorvaLin.Android.Core.Views.Widget.Internal.CommandList
{
	[Register("dorvaLin.android.core.views.widget.internal.commandList.CommandListItemView")]
	public class CommandListItemView : ViewGroup, IBindingOwnerView
	{
		/// <summary>
		/// Gap in points between children and at the edges; it is converted to pixels on every
		/// measure and layout pass.
		/// </summary>
		private const double SPACE_HORIZONTAL = 4.0d;

		private readonly IMvxBindingContext _bindingContext = new MvxBindingContext();
		
		private TextView _mainTextView;
		private TextView _subTextView;
		private ImageView _iconView;
		private ImageView _rightIconView;
		private ICrossImage _icon;
		private string _rightIcon;

		public IMvxBindingContext BindingContext
		{
			get { return _bindingContext; }
			// Assignments are ignored, so bindings are always added to and cleared from the
			// context created with the row.
			set { }
		}
		
		public string MainText
		{
			get { return _mainTextView.Text; }
			set { _mainTextView.Text = value; }
		}

		public string SubText
		{
			get { return _subTextView.Text; }
			set { _subTextView.Text = value; }
		}
		
		public ICrossImage Icon
		{
			get { return _icon; }
			set
			{
				_icon = value;
				_icon.SetToImageView(_iconView);
			}
		}
		
		/// <summary>
		/// Only read during measure and layout; setting it does not request a new layout pass by
		/// itself.
		/// </summary>
		public bool IconVisible { get; set; }

		public string RightIcon
		{
			get { return _rightIcon; }
			set
			{
				_rightIcon = value;
				var drawable = (string.IsNullOrEmpty(value)) ? null : Context.GetDrawable(value);
				// Skips the call when no drawable was shown and there is still none; a null or
				// empty name clears an icon already shown.
				if (_rightIconView.Drawable == null && drawable == null)
					return;
				
				_rightIconView.SetImageDrawable(drawable);
			}
		}

		public CommandListItemView(Context context)
			: base(context)
		{
		}

		public CommandListItemView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public CommandListItemView(Context context, IAttributeSet attrs, int defStyleAttr)
			: base(context, attrs, defStyleAttr)
		{
		}

		protected override void OnFinishInflate()
		{
			base.OnFinishInflate();

			_mainTextView = FindViewById<TextView>(Resource.Id.itemMainText);
			_subTextView = FindViewById<TextView>(Resource.Id.itemSubText);
			_iconView = FindViewById<ImageView>(Resource.Id.itemIcon);
			_rightIconView = FindViewById<ImageView>(Resource.Id.itemRightIcon);
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			var space = Context.ConvertPointsToPixels(SPACE_HORIZONTAL);
			var itemWidth = MeasureSpec.GetSize(widthMeasureSpec);
			// Width left for the texts after both edge gaps. For example, a 300 px row with an 8
			// px gap leaves 284, a 24 px right icon and its gap bring it to 252, and a visible 32
			// px left icon with two gaps to 204.
			var availableWidth = itemWidth - space * 2;
			var height = Context.ConvertPointsToPixels(Dimensions.CommandListItemHeight);

			_rightIconView.Measure(
				MeasureSpec.MakeMeasureSpec(availableWidth, MeasureSpecMode.AtMost),
				MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.AtMost));

			if (_rightIconView.MeasuredWidth > 0)
			{
				availableWidth -= _rightIconView.MeasuredWidth + space;
			}

			// The left icon is measured at exactly its layout parameter width and height, so its
			// size comes from those parameters rather than from its content.
			_iconView.Measure(
				MeasureSpec.MakeMeasureSpec(_iconView.LayoutParameters.Width, MeasureSpecMode.Exactly),
				MeasureSpec.MakeMeasureSpec(_iconView.LayoutParameters.Height, MeasureSpecMode.Exactly));

			if (IconVisible && _iconView.MeasuredWidth > 0)
			{
				availableWidth -= _iconView.MeasuredWidth + space * 2;
			}

			var textMeasureWidth = MeasureSpec.MakeMeasureSpec(availableWidth, MeasureSpecMode.AtMost);
			// Both texts get the same width limit but the parent's height spec, while the row
			// itself takes the fixed item height below.
			_mainTextView.Measure(textMeasureWidth, heightMeasureSpec);
			_subTextView.Measure(textMeasureWidth, heightMeasureSpec);

			SetMeasuredDimension(itemWidth, height);
		}

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			var space = Context.ConvertPointsToPixels(SPACE_HORIZONTAL);
			var xPosition = space;
			// One gap is kept at the right edge, so the right icon ends one gap short of the row's
			// right side.
			var itemWidth = r - l - space;
			var height = b - t;

			// icon
			if (IconVisible && _iconView.MeasuredWidth > 0)
			{
				var iconTop = _iconView.CalculateCenteredTop(height);
				_iconView.LayoutWithMeasuredSize(xPosition, iconTop);
				xPosition += _iconView.MeasuredWidth + space * 2;
			}

			// right icon
			if (_rightIconView.MeasuredWidth > 0)
			{
				var rightIconTop = _rightIconView.CalculateCenteredTop(height);
				var xPos = itemWidth - _rightIconView.MeasuredWidth; ;
				_rightIconView.LayoutWithMeasuredSize(xPos, rightIconTop);
			}

			// texts
			if (!string.IsNullOrEmpty(_subTextView.Text) && _subTextView.MeasuredHeight > 0)
			{
				// Centres the main text plus the subtext as one block: with height 60, main 20 and
				// sub 16, the block spans 12 to 48, so the subtext's top is 32.
				var mainTextTop = (height - _mainTextView.MeasuredHeight - _subTextView.MeasuredHeight) / 2;
				_mainTextView.LayoutWithMeasuredSize(xPosition, mainTextTop);
				var subTextTop = mainTextTop + _mainTextView.MeasuredHeight;
				_subTextView.LayoutWithMeasuredSize(xPosition, subTextTop);
			}
			else
			{
				var mainTextTop = _mainTextView.CalculateCenteredTop(height);
				_mainTextView.LayoutWithMeasuredSize(xPosition, mainTextTop);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				BindingContext?.ClearAllBindings();
			}

			base.Dispose(disposing);
		}
	}
}
