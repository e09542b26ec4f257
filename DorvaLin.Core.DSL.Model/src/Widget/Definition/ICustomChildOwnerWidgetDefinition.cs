/*
 * Widget that yields its children through a method rather than a settable list.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.Model.Widget.Definition
{
    public interface ICustomChildOwnerWidgetDefinition
    {
        IEnumerable<IBaseWidgetDefinition> GetChildren();
    }
}
