/*
 * Holds the screen width and derives from it a display class, whether form headers show, and fixed
 * minimum widths for columns and popups.
 */
namespace DorvaLin.Core.Framework.Layout
{
    public class LayoutInfo
    {
        public const int ThresholdSmallMedium = 569;
        public const int ThresholdMediumLarge = 900;
        public const int ThresholdLargeXlarge = 1200;

        private int _screenWidth;
        public int ScreenWidth
        {
            get { return _screenWidth; }
            set
            {
                // Every width assignment recomputes DisplayClass, so the class always matches the
                // latest width.
                _screenWidth = value;
                CalculateDisplayClass();
            }
        }

        public DisplayClass DisplayClass { get; private set; }

        private void CalculateDisplayClass()
        {
            // The bands are half-open: 568 is Small, 569 and 899 are Medium, 900 is Large, and
            // 1200 and above are XLarge.
            if (_screenWidth < ThresholdSmallMedium)
            {
                DisplayClass = DisplayClass.Small;
            }
            else if (_screenWidth < ThresholdMediumLarge)
            {
                DisplayClass = DisplayClass.Medium;
            }
            else if (_screenWidth < ThresholdLargeXlarge)
            {
                DisplayClass = DisplayClass.Large;
            }
            else
            {
                DisplayClass = DisplayClass.XLarge;
            }
        }

        public int GetMinimumColumnWidth()
        {
            // Frame divides this by ScreenWidth to get the minimum ratio for each side column.
            return 200;
        }

        public int GetMinimumPopupWidth()
        {
            return 600;
        }

        public bool FormHeadersVisible
        {
            // Headers are hidden only in the Small class.
            get { return DisplayClass != DisplayClass.Small; }
        }
    }
}
