using System;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Settings;
using DorvaLin.CrossApp.Core.Modules.Widgets.Settings;

namespace DorvaLin.CrossApp.Core.Modules.Widgets
{
    /// <summary>
    /// The shared resolver with the app's own widgets: the settings definition gets the app's
    /// settings view model. Products derive from it for their own widgets.
    /// </summary>
    public class AppWidgetViewModelTypeResolver : DorvaLin.Core.DSL.ViewModel.WidgetViewModelTypeResolver
    {
        public override Type Resolve(IBaseWidgetDefinition widgetDefinition)
        {
            var viewModelType = base.Resolve(widgetDefinition);
            if (viewModelType != null)
                return viewModelType;

            return widgetDefinition is SettingsDefinition ? typeof(SettingsViewModel) : null;
        }
    }
}
