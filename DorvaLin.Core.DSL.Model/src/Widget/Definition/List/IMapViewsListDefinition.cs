/*
 * Holds a map mode and extends no other interface. VIEW is 0 and so the default, and PROXIMITY is
 * 1.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    public interface IMapViewsListDefinition
    {
        MapMode MapMode { get; set; }
    }

    public enum MapMode
    {
        VIEW,
        PROXIMITY
    }
}
