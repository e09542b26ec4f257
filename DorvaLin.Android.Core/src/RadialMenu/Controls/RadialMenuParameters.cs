using Android.Graphics;

namespace DorvaLin.Android.Core.RadialMenu.Controls
{
	public static class RadialMenuParameters
	{
		public static long TextFadeInAnimationDuration = 175;
		public static int FadeInAnimationDuration = 500;

		/// <summary>
		/// The ring, the lines and the label positions all divide 360 by this number, so it has to
		/// match the eight items that the overlay allows.
		/// </summary>
		public static int NumberOfSections = 8;

		public static Color[] SectionColors = {
			new Color(229, 153, 18),
			new Color(225, 12, 34),
			new Color(240, 122, 61),
			new Color(78, 54, 28),
			new Color(2, 151, 95),
			new Color(105, 149, 148),
			new Color(0, 100, 176),
			new Color(37, 78, 72)
		};

		public static Color EmptySectionColor = new Color(168, 168, 168);
		public static Color DisabledSectionColor = new Color(168, 168, 168);

		public static Color InnerCircleBackgroundColor = new Color(248, 248, 248);

		public static Color LineColor = new Color(168, 168, 168);

		public static float DisabledMenuItemAlpha = 0.3f;

		//General Size constants
		public static int RadialMenuMargin = 30; // space around circle
		/// <summary>
		/// OuterRingSize, SelectorPadding and SelectorSize are fractions of the view size. Each is
		/// halved or doubled against the radius where it is used.
		/// </summary>
		public static float OuterRingSize = 0.15f; // size of outer ring (% of inner)

		public static float InnerSectionSize =
			0.18f; // The size of the inner section, going from side to side (diameter'ish)

		public static float SelectorPadding = 0.03f; // The padding between the outer ring and the selector
		public static float SelectorSize = 0.02f; // the width of the selector ring

		public static float MaxTextSizeFactor = 1.4f; // Max text size of selection relative to icon size
		public static float IconSizeFactor = 0.12f; //percentage of space
		public static float IconTextSizeFactor = 0.035f; //percentage of space
	}
}
