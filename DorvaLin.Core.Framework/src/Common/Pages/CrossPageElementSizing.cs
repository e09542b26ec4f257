/*
 * Wrap or Fill sizing for a page element; Wrap is the default value.
 */
namespace DorvaLin.Core.Framework.Common.Pages
{
    public enum CrossPageElementSizing
    {
        Wrap,
        Fill
    }
}
