/*
 * View visibility: Visible, Hidden or Collapsed; Visible is the default value.
 */
namespace DorvaLin.Core.Framework.Common.View
{
    public enum CrossViewVisibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}
