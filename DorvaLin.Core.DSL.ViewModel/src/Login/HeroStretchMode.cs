/*
 * Stretch setting for the login hero image, either none or fill.
 */
namespace DorvaLin.Core.DSL.ViewModel.Login
{
    public enum HeroStretchMode
    {
        None,
        Fill
    }
}
