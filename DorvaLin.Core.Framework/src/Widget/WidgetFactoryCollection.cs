using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Widget
{
    /// <summary>
    /// Maps a widget definition's exact runtime type to a factory; derived definition types need
    /// their own registration.
    /// </summary>
    public class WidgetFactoryCollection
    {
        private readonly IDictionary<Type, Func<IBaseWidgetDefinition, IFormViewModel, WidgetViewModel>> _factories = new Dictionary<Type, Func<IBaseWidgetDefinition, IFormViewModel, WidgetViewModel>>();

        public void RegisterWidgetFactory<TWidgetDefinition>(Func<TWidgetDefinition, IFormViewModel, WidgetViewModel> factory)
            where TWidgetDefinition : class, IBaseWidgetDefinition
        {
            // Registering the same definition type again replaces the earlier factory.
            _factories[typeof(TWidgetDefinition)] = (baseWidgetDefinition, formViewModel) =>
            {
                // Guards the cast; a mismatched definition yields null rather than an exception.
                if (baseWidgetDefinition is TWidgetDefinition widgetDefinition)
                {
                    return factory(widgetDefinition, formViewModel);
                }
                return null;
            };
        }

        public bool TryCreate<TWidgetDefinition>(TWidgetDefinition widgetDefinition, IFormViewModel formViewModel, out WidgetViewModel widgetViewModel)
            where TWidgetDefinition : class, IBaseWidgetDefinition
        {
            widgetViewModel = null;
            if (widgetDefinition == null)
                return false;

            // Looks up by runtime type, not by the generic argument, so a definition passed as a
            // base type still finds its factory.
            if (_factories.TryGetValue(widgetDefinition.GetType(), out var factory))
            {
                widgetViewModel = factory(widgetDefinition, formViewModel);
            }
            // False also when a factory exists but returned null.
            return widgetViewModel != null;
        }
    }
}
