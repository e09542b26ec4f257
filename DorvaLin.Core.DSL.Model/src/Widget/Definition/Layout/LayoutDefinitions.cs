/*
 * Declares the frame layout, the assistant with its pages, and the captioned part, each as an
 * interface and a class with a full widget name. Each class holds its widgets in a Children list
 * that stays null until assigned, and only the part adds a caption. Nothing here checks what kind
 * of widget a child is, so an assistant's children need not be AssistantPageDefinition instances.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Layout
{
    /// <summary>
    /// Lays its children over each other.
    /// </summary>
    public interface IFrameLayoutDefinition : IContainerDefinition, ILayoutDefinition
    {
    }

    /// <summary>
    /// A step-by-step assistant; each child is a page.
    /// </summary>
    public interface IAssistantDefinition : IContainerDefinition
    {
    }

    /// <summary>
    /// One page of an assistant; it adds nothing to IContainerDefinition.
    /// </summary>
    public interface IAssistantPageDefinition : IContainerDefinition
    {
    }

    /// <summary>
    /// One captioned part of a parts layout.
    /// </summary>
    public interface IPartDefinition : IContainerDefinition, ICaptionedItemDefinition
    {
    }

    [WidgetDefinitionFullName("smartdesign.base.FrameLayout")]
    public class FrameLayoutDefinition : WidgetDefinition, IFrameLayoutDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; }
    }

    [WidgetDefinitionFullName("smartdesign.base.Assistant")]
    public class AssistantDefinition : WidgetDefinition, IAssistantDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; }
    }

    [WidgetDefinitionFullName("smartdesign.base.AssistantPage")]
    public class AssistantPageDefinition : WidgetDefinition, IAssistantPageDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; }
    }

    /// <summary>
    /// PartsDefinition keeps its parts in a list of any widget definitions, so those parts are not
    /// required to be PartDefinition instances.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.base.Part")]
    public class PartDefinition : WidgetDefinition, IPartDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; }
    }
}
