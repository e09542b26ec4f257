/*
 * Maps a widget definition to the view model type to use for it.
 */
using System;
using DorvaLin.Core.DSL.Model.Widget.Definition;

namespace DorvaLin.Core.Framework.Widget {
    public interface IWidgetViewModelTypeResolver {

        Type Resolve(IBaseWidgetDefinition widgetDefinition);

    }
}
