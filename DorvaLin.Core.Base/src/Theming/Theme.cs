/*
 * Keeps the process-wide current theme and creates a default one on first access when none was
 * set. Server theme values live on the theme instance. Initialize, Set or Reset called after
 * ApplyServerTheme therefore discards them, so Initialize has to come first for those values to
 * stay.
 */
using System;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.Base.Theming
{
    public static class Theme
    {
        private static ThemeBase _theme;

        public static ITheme Current => GetTheme();

        public static void Initialize<TTheme>() where TTheme : ThemeBase, new()
        {
            _theme = CreateTheme<TTheme>();
        }

        public static void ApplyServerTheme(bool duoToneTheme, Color? customizationHeaderColor)
            => GetTheme().ApplyServerTheme(duoToneTheme, customizationHeaderColor);

        internal static void Set(ThemeBase theme)
        {
            _theme = theme;
        }

        internal static void Reset()
        {
            _theme = default;
        }

        private static ThemeBase CreateTheme<TTheme>() where TTheme : ThemeBase, new()
        {
            return (ThemeBase) Activator.CreateInstance(typeof(TTheme));
        }

        private static ThemeBase GetTheme()
        {
            // Lazily fills the field, so Current and ApplyServerTheme both work before Initialize.
            return _theme ?? (_theme = CreateTheme<DefaultTheme>());
        }

        private class DefaultTheme : ThemeBase
        {
            protected override Color DefaultHeaderColor => Resource.Colors.PhoneNavigationBarBackgroundGW;
        }
    }
}
