/*
 * Declares the toolbar family: the toolbar itself, a command button, a bare command item, and an
 * item list that opens the commands contributed to a contribution point. The button and the item
 * list share a caption, a button style and a command icon. The button and the bare item point to a
 * CommandProperty, while the item list names its contribution point by a plain string id and holds
 * children. The toolbar starts with an empty Children list, whereas the item list's Children stays
 * null until assigned.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Header
{
    /// <summary>
    /// A widget offering the commands contributed to a contribution point.
    /// </summary>
    public interface IToolbarItemContainerDefinition : IContributionPointDefinition, IMultipleChildOwnerWidgetDefinition
    {
    }

    /// <summary>
    /// A toolbar button running a command.
    /// </summary>
    public interface IToolbarCommandButtonDefinition : IAbstractButtonDefinition, IToolbarCommandItemDefinition
    {
    }

    /// <summary>
    /// A button opening the list of the commands contributed to its contribution point.
    /// </summary>
    public interface IToolbarItemListDefinition : IAbstractButtonDefinition, IToolbarItemContainerDefinition
    {
    }

    /// <summary>
    /// Implements IToolbarDefinition rather than the container interfaces declared above; its
    /// Alignment reads as the enum member with value 0 when unset.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.base.Toolbar")]
    public class ToolbarDefinition : WidgetDefinition, IToolbarDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; } = new List<IBaseWidgetDefinition>();

        [WidgetDefinitionProperty(DefinitionName = "alignment")]
        public Alignment Alignment { get; set; }
    }

    [WidgetDefinitionFullName("smartdesign.base.ToolbarCommandButton")]
    public class ToolbarCommandButtonDefinition : WidgetDefinition, IToolbarCommandButtonDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "style")]
        public ButtonStyle Style { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "icon")]
        public CommandIconProperty Icon { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "command")]
        public CommandProperty Command { get; set; }
    }

    /// <summary>
    /// Carries only a command, with no caption, style or icon of its own.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.base.ToolbarCommandItem")]
    public class ToolbarCommandItemDefinition : WidgetDefinition, IToolbarCommandItemDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "command")]
        public CommandProperty Command { get; set; }
    }

    [WidgetDefinitionFullName("smartdesign.base.ToolbarItemList")]
    public class ToolbarItemListDefinition : WidgetDefinition, IToolbarItemListDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "style")]
        public ButtonStyle Style { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "icon")]
        public CommandIconProperty Icon { get; set; }

        /// <summary>
        /// An untyped string id; nothing here checks it against any declared contribution point.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "contributionPointId")]
        public string ContributionPointId { get; set; }

        /// <summary>
        /// Unlike ToolbarDefinition.Children, this list is not initialised, so it reads null until
        /// assigned.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; }
    }
}
