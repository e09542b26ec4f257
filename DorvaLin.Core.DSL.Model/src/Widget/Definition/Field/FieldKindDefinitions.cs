using DorvaLin.Core.DSL.Model.Widget.Attribute;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Field
{
    /// <summary>
    /// A field holding an e-mail address.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.base.MailField")]
    public class MailFieldWidgetDefinition : FieldWidgetDefinition
    {
    }

    /// <summary>
    /// A field holding a phone number.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.base.PhoneField")]
    public class PhoneFieldWidgetDefinition : FieldWidgetDefinition
    {
    }

    /// <summary>
    /// A field holding a web address.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.base.UrlField")]
    public class UrlFieldWidgetDefinition : FieldWidgetDefinition
    {
    }

    /// <summary>
    /// A tree-suggest field shown read-only.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.base.ReadOnlyTreeField")]
    public class ReadOnlyTreeFieldDefinition : FieldWidgetDefinition
    {
    }
}
