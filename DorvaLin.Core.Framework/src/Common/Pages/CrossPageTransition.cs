// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.Framework.Common.Pages
{
    /// <summary>
    /// Slide comes first, so it is the default transition.
    /// </summary>
    public enum CrossPageTransition
    {
        Slide,
        Fade,
        None
    }
}
