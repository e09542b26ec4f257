/*
 * Widget trait that carries an AutoHideMode, which is INHERIT when left at its default.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    public interface IAutoHidingDefinition
    {
        AutoHideMode AutoHide { get; set; }
    }
}
