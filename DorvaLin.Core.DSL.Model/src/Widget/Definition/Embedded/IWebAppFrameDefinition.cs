/*
 * Captioned frame widget whose Url is a scriptable string. It has input fields, a product key, a
 * REST flag and an open-in-new-tab flag. Height is kept as a string, so its format is not fixed by
 * the type.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Embedded
{
    public interface IWebAppFrameDefinition : IWidgetDefinition, ICaptionedItemDefinition
    {
        bool RestEnabled { get; set; }

        ScriptableProperty<string> Url { get; set; }

        IList<string> InputFields { get; set; }

        string ProductKey { get; set; }

        string Height { get; set; }

        bool OpenInNewTab { get; set; }
    }
}
