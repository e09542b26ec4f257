/*
 * Four assembly choices, cross or platform crossed with core or product, where CrossCore is the
 * zero value.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Embedded
{
    public enum AssemblyProperty
    {
        CrossCore,
        CrossProduct,
        PlatformCore,
        PlatformProduct,
    }
}
