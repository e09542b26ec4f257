using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using static Android.Widget.ImageView;

namespace DorvaLin.Android.Core.Views.Custom
{
	/// <summary>
	/// An ImageView that uses scaleType metrics computation to support specify native image dimensions as max allowed size
	/// </summary>
	[Register("dorvaLin.android.core.views.custom.ScalingImageView")]
	public class ScalingImageView : ImageView
	{
		/// <summary>
		/// Gets or sets a max possible width of the bitmap downscaled to
		/// </summary>
		/// <value>The bitmap max width.</value>
		public int? BitmapMaxWidth
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a max possible height of the bitmap downscaled to
		/// </summary>
		/// <value>The bitmap max height.</value>
		public int? BitmapMaxHeight
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether fit the image to specified max size as close as possible
		/// </summary>
		/// <value><c>true</c> if fit to max size; otherwise, <c>false</c>.</value>
		public bool FitToMaxSize
		{
			get;
			set;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ScalingImageView"/> class
		/// </summary>
		/// <param name="context">Application context</param>
		public ScalingImageView(Context context) :
			base(context)
		{			
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ScalingImageView"/> class
		/// </summary>
		/// <param name="context">Application context</param>
		/// <param name="attrs">Attribute set</param>
		public ScalingImageView(Context context, IAttributeSet attrs) :
			base(context, attrs)
		{
			// The single-argument constructor skips this, so views built in code keep both limits
			// null and FitToMaxSize false until set.
			ReadMaxDimensions(context, attrs);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ScalingImageView"/> class
		/// </summary>
		/// <param name="context">Application context</param>
		/// <param name="attrs">Attribute set</param>
		/// <param name="defStyleAttr">Default style attr</param>
		public ScalingImageView(Context context, IAttributeSet attrs, int defStyleAttr) :
			base(context, attrs, defStyleAttr)
		{
			ReadMaxDimensions(context, attrs);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ScalingImageView"/> class
		/// </summary>
		/// <param name="context">Application context</param>
		/// <param name="attrs">Attribute set</param>
		/// <param name="defStyleAttr">Default style attr</param>
		/// <param name="defStyleRes">Default style res</param>
		public ScalingImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) :
			base(context, attrs, defStyleAttr, defStyleRes)
		{
			ReadMaxDimensions(context, attrs);
		}

		/// <summary>
		/// Reads the max dimensions from the attribute set
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="attributeSet">Attribute set.</param>
		private void ReadMaxDimensions(Context context, IAttributeSet attributeSet)
		{
			var array = context.ObtainStyledAttributes(attributeSet, Resource.Styleable.ScalingImageView);

			// A zero or absent attribute maps to null, so a zero limit cannot be expressed and
			// disables fitting.
			int? GetDimension(int resId)
			{
				var rawDimension = array.GetDimensionPixelSize(resId, 0);
				return rawDimension != 0 ? rawDimension : (int?)null;
			}

			try
			{
				BitmapMaxWidth = GetDimension(Resource.Styleable.ScalingImageView_bitmapMaxWidth);
				BitmapMaxHeight = GetDimension(Resource.Styleable.ScalingImageView_bitmapMaxHeight);
				FitToMaxSize = array.GetBoolean(Resource.Styleable.ScalingImageView_fitToMaxSize, false);
			}
			finally
			{
				// TypedArray instances are pooled and must be recycled even if a read throws.
				array.Recycle();
			}
		}

		/// <summary>
		/// Measures the view, fitting the bitmap into the max dimensions when requested
		/// </summary>
		/// <param name="widthMeasureSpec">Width measure spec.</param>
		/// <param name="heightMeasureSpec">Height measure spec.</param>
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			var destinationImageDrawable = Drawable as BitmapDrawable;

			// Any missing piece falls back to normal ImageView measuring; fitting needs a bitmap
			// and both limits.
			if (destinationImageDrawable == null ||
				destinationImageDrawable.Bitmap == null ||
				!FitToMaxSize ||
				!BitmapMaxWidth.HasValue ||
				!BitmapMaxHeight.HasValue)
			{
				base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

				return;
			}

			// Factors may exceed 1, so a small bitmap is scaled up to touch the limit, not only
			// down.
			var downScaleXFactor = (double)BitmapMaxWidth / destinationImageDrawable.Bitmap.Width;
			var downScaleYFactor = (double)BitmapMaxHeight / destinationImageDrawable.Bitmap.Height;

			// The smaller factor wins so both sides stay within the limits with the aspect ratio
			// kept. Example: a 400x200 bitmap with a 100x100 limit gives factors 0.25 and 0.5, so
			// the view measures 100x50.
			if (downScaleXFactor < downScaleYFactor)
			{
				// The cast truncates, so the derived side can be up to one pixel short of the
				// exact ratio.
				SetMeasuredDimension(BitmapMaxWidth.Value, (int)(destinationImageDrawable.Bitmap.Height * downScaleXFactor));
			}
			else
			{
				SetMeasuredDimension((int)(destinationImageDrawable.Bitmap.Width * downScaleYFactor), BitmapMaxHeight.Value);
			}
		}
	}
}
