/*
 * A navigation bar background that can be overridden at runtime, falling back to the subclass
 * default whenever no override is set.
 */
namespace DorvaLin.Core.Base.Resource
{
    public abstract class ThemeBase
    {
        private Color? _navigationBarBackground;

        public Color NavigationBarBackground
        {
            get { return _navigationBarBackground ?? DefaultNavigationBarBackground; }
            set { _navigationBarBackground = value; }
        }

        protected abstract Color DefaultNavigationBarBackground { get; }

        public void ResetTheme()
        {
            // After this, the getter returns DefaultNavigationBarBackground again.
            _navigationBarBackground = null;
        }
    }
}
