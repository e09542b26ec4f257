/*
 * Declares the three nesting levels of field layout (group, block and row), each as an interface
 * plus a class with a full widget name. The group and the block carry a caption and children,
 * while the row carries only children. All three Children lists start null. Their element type
 * admits any widget definition, so these types do not enforce the nesting order the interfaces
 * describe.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.FieldBlock
{
    /// <summary>
    /// A captioned block of field rows.
    /// </summary>
    public interface IFieldBlockDefinition : IContainerDefinition, ICaptionedItemDefinition
    {
    }

    /// <summary>
    /// A captioned group of field blocks.
    /// </summary>
    public interface IFieldBlockGroupDefinition : IContainerDefinition, ICaptionedItemDefinition
    {
    }

    /// <summary>
    /// One row of fields in a field block.
    /// </summary>
    public interface IFieldRowDefinition : IContainerDefinition
    {
    }

    [WidgetDefinitionFullName("smartdesign.base.FieldBlock")]
    public class FieldBlockDefinition : WidgetDefinition, IFieldBlockDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; }
    }

    [WidgetDefinitionFullName("smartdesign.base.FieldBlockGroup")]
    public class FieldBlockGroupDefinition : WidgetDefinition, IFieldBlockGroupDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; }
    }

    /// <summary>
    /// Rows have no caption, matching IFieldRowDefinition, which does not extend
    /// ICaptionedItemDefinition.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.base.FieldRow")]
    public class FieldRowDefinition : WidgetDefinition, IFieldRowDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; }
    }
}
