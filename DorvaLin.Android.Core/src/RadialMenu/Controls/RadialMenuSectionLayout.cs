/*
 * A LinearLayout, inflated from a layout resource, showing one section's icon above its label and
 * placed on a circle around the menu centre. CalculateAndSetPosition calls SetupSection to size
 * the icon and cap and hide the label. It then sets an absolute translation from the section
 * angle. StartShowAnimation later slides the view up by 10% of the icon size and fades the label
 * in. _iconSize is only set in CalculateAndSetPosition, so the slide distance is 0 if SetupSection
 * is used on its own.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Object = Java.Lang.Object;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Android.Core.RadialMenu.Controls
{
	public class RadialMenuSectionLayout : LinearLayout
	{
		private int _iconSize;

		public TextView TextView { get; private set; }
		public ImageView ImageView { get; private set; }

		public RadialMenuSectionLayout(Context context)
			: base(context)
		{
			Init();
		}

		public RadialMenuSectionLayout(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Init();
		}

		private void Init()
		{
			Inflate(Context, Resource.Layout.RadialMenu_SectionIcon, this);
			ImageView = FindViewById<ImageView>(Resource.Id.radialmenu_image);
			TextView = FindViewById<TextView>(Resource.Id.radialmenu_text);
		}

		public float SetupSection(ICrossImage icon, int iconSize, string text, float fontSize)
		{
			// When called through CalculateAndSetPosition, this relative nudge is replaced by the
			// absolute TranslationY assigned afterwards.
			TranslationY += iconSize * 0.1f;

			// The CenterHorizontal rule only has an effect when the image's parent is a
			// RelativeLayout.
			var imageViewParams = new RelativeLayout.LayoutParams(iconSize, iconSize);
			imageViewParams.AddRule(LayoutRules.CenterHorizontal);
			ImageView.LayoutParameters = imageViewParams;

			icon.SetToImageView(ImageView);

			// Example: icon 60 caps the label at 84. A measured width of 120 becomes 84, and the
			// method returns max(84, 60) = 84, which the caller uses to centre the section.
			var textWidth = System.Math.Min(iconSize * RadialMenuParameters.MaxTextSizeFactor,
				MeasureTextWidth(text, fontSize));

			TextView.SetTextSize(ComplexUnitType.Px, fontSize);
			TextView.Text = text;
			// The label starts invisible and only appears through the alpha animation in
			// StartShowAnimation.
			TextView.Alpha = 0;
			TextView.SetWidth((int)textWidth);

			return System.Math.Max(textWidth, iconSize);
		}

		public void StartShowAnimation()
		{
			StartShowAnimation(null);
		}

		public void StartShowAnimation(Action endListener)
		{
			var animatorSet = new AnimatorSet();
			// The view moves up by 10% of the icon size from its current translation while the
			// label fades to fully opaque. Both run together for TextFadeInAnimationDuration
			// milliseconds.
			animatorSet.Play(ObjectAnimator
				.OfFloat(this, "translationY", TranslationY - _iconSize * 0.1f))?.With(ObjectAnimator.OfFloat(TextView, "alpha", 1f));
			animatorSet.SetDuration(RadialMenuParameters.TextFadeInAnimationDuration);

			if (endListener != null)
			{
				animatorSet.AnimationEnd += (sender, args) =>
				{
					endListener();
					// Removing the listeners after the first end event keeps endListener from
					// running again if the set is restarted. It also removes any other listeners
					// on the set.
					animatorSet.RemoveAllListeners();
				};
			}

			animatorSet.Start();
		}

		private float MeasureTextWidth(string text, float textSize)
		{
			// The text is measured with the default typeface at the given pixel size.
			var textPaint = new Paint();
			textPaint.SetTypeface(Typeface.Default);
			textPaint.TextSize = textSize;
			return textPaint.MeasureText(text);
		}

		public void CalculateAndSetPosition(ICrossImage icon, int iconSize, string menuName, int textSize, float initRotation,
			int i, float diameter, float centerX, float centerY, ViewGroup radialLayout, int statusBarHeight)
		{
			var width = SetupSection(icon, iconSize, menuName, textSize);
			_iconSize = iconSize;
			var radialLayoutTranslationX = radialLayout.TranslationX;
			var radialLayoutTranslationY = radialLayout.TranslationY;

			// The label sits at 61% of the menu radius. Example: diameter 400, centre (200, 300),
			// initRotation -90 and i 0 give angle -90, so posX 200 and posY 300 - 122 = 178.
			var labelRadius = diameter / 2 * 0.61f;
			var sectionSize = 360f / RadialMenuParameters.NumberOfSections;
			var angle = initRotation + i * sectionSize;
			var posX = (labelRadius * (float)System.Math.Cos(Java.Lang.Math.ToRadians(angle)) + centerX);
			var posY = (labelRadius * (float)System.Math.Sin(Java.Lang.Math.ToRadians(angle)) + centerY);
			// Subtracting half the returned width centres the section horizontally on the point.
			// It is also offset by the parent layout's own translation. Example: width 84 gives
			// 158 minus radialLayout.TranslationX.
			TranslationX = posX - width / 2 - radialLayoutTranslationX;
			// The icon-plus-text height is halved to centre the section vertically. The parent's
			// translation and statusBarHeight are also subtracted.
			TranslationY = posY - (iconSize + textSize) / 2f - radialLayoutTranslationY - statusBarHeight;
		}
	}
}
