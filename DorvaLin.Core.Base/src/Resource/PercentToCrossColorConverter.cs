/*
 * Sorts a percentage into one of three background colours: below 25 gives
 * PercentFieldRedBackground, 25 to 74 gives PercentFieldOrangeBackground, and 75 or more,
 * including anything over 100, gives PercentFieldGreenBackground.
 */
namespace DorvaLin.Core.Base.Resource
{
    public class PercentToCrossColorConverter
    {
        public static Color Convert(int percent)
        {
            if (percent < 25)
            {
                return Colors.PercentFieldRedBackground;
            }
            if (percent < 75)
            {
                return Colors.PercentFieldOrangeBackground;
            }

            return Colors.PercentFieldGreenBackground;
        }
    }
}
