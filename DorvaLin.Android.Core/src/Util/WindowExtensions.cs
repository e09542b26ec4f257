/*
 * Extension methods on an Android Window that set or clear bits in its decor view's system UI
 * visibility; both the set and clear methods delegate to the toggle method.
 */
using Android.Views;

namespace DorvaLin.Android.Core.Util
{
	public static class WindowExtensions
	{
		public static void SetSystemUiFlag(this Window window, SystemUiFlags flag)
		{
			window.ToggleSystemUiFlag(flag, true);
		}

		public static void ClearSystemUiFlag(this Window window, SystemUiFlags flag)
		{
			window.ToggleSystemUiFlag(flag, false);
		}

		public static void ToggleSystemUiFlag(this Window window, SystemUiFlags flag, bool set)
		{
			// Read-modify-write keeps the other flags unchanged; only the given bits are set or
			// cleared.
			var visibility = (SystemUiFlags)window.DecorView.SystemUiVisibility;

			if (set)
			{
				visibility |= flag;
			}
			else
			{
				// Complementing the mask clears just those bits.
				visibility &= ~flag;
			}

			// The property is typed as StatusBarVisibility, so the combined flags are cast back.
			window.DecorView.SystemUiVisibility = (StatusBarVisibility)visibility;
		}
	}
}
