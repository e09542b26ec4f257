/*
 * Two directions for chaining properties, right-to-left only or both ways; RightToLeft is the
 * default value.
 */
namespace DorvaLin.Core.Framework.Common.Binding
{
    public enum PropertyChainDirection
    {
        RightToLeft,
        TwoWay
    }
}
