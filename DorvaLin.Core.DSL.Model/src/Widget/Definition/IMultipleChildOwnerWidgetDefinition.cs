/*
 * Widget that owns a settable, mutable list of child widgets.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.Model.Widget.Definition
{
    public interface IMultipleChildOwnerWidgetDefinition
    {
        IList<IBaseWidgetDefinition> Children { get; set; }
    }
}
