/*
 * Chooses the view type for a widget view model.
 */
using System;

namespace DorvaLin.Core.Framework.Widget.View {
    public interface IWidgetViewTypeSelector {

        Type SelectViewType(WidgetViewModel widgetViewModel);
    }
}
