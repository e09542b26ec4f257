/*
 * Captioned widget that names an app and a widget by id. It carries a web app state property, a
 * REST flag and a product key, and keeps height and width as strings rather than numbers.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Embedded
{
    public interface IWebWidgetDefinition : IWidgetDefinition, ICaptionedItemDefinition
    {
        string AppId { get; set; }

        string WidgetId { get; set; }

        WebAppStateProperty State { get; set; }

        bool RestEnabled { get; set; }

        string ProductKey { get; set; }

        string Height { get; set; }

        string Width { get; set; }
    }
}
