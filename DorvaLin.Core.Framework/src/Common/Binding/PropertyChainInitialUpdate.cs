/*
 * Chooses the first update direction of a property chain; None is the default value and picks
 * neither side.
 */
namespace DorvaLin.Core.Framework.Common.Binding
{
    public enum PropertyChainInitialUpdate
    {
        None,
        RightToLeft,
        LeftToRight
    }
}
