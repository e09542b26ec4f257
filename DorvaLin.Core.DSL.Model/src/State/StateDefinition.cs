using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;

namespace DorvaLin.Core.DSL.Model.State
{
    /// <summary>
    /// What a form shows in one mode: its header, its scrolling content, content fixed below it,
    /// further content and the padding around it.
    /// </summary>
    public class StateDefinition
    {
        public FormState Mode { get; set; }

        public IFormHeaderDefinition Header { get; set; }

        public IBaseWidgetDefinition Content { get; set; }

        public IBaseWidgetDefinition FixedContent { get; set; }

        public IReadOnlyCollection<IBaseWidgetDefinition> AdditionalContent { get; set; }

        public FormPadding Padding { get; set; }
    }
}
