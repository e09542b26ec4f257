/*
 * Holds the active ThemeBase in a static property, which stays null until it is assigned.
 */
namespace DorvaLin.Core.Base.Resource
{
    public static class Theme
    {
        public static ThemeBase CurrentTheme { get; set; }
    }
}
