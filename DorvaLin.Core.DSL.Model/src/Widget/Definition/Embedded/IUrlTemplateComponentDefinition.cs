/*
 * Captioned widget defined by a URL string and a mutable list of input field entries.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Embedded
{
    public interface IUrlTemplateComponentDefinition : IWidgetDefinition,
        ICaptionedItemDefinition
    {
        string Url { get; set; }

        IList<string> InputFields { get; set; }
    }
}
