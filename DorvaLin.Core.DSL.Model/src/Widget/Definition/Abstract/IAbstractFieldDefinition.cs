using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Abstract
{
    /// <summary>
    /// Base for field widgets. It uses a field icon instead of the command icon that buttons use,
    /// and ShowCaption controls whether the caption is shown.
    /// </summary>
    public interface IAbstractFieldDefinition : IWidgetDefinition,
         IWidgetDefinitionWithVisibility,
         IBaseWidgetDefinition,
         ICaptionedItemDefinition
    {
        /// <summary>
        /// Whether to show the caption in the view or not. The default object caption will be
        /// overridden by this.
        /// </summary>
        bool ShowCaption { get; set; }

        /// <summary>
        /// An Id to find the icon.
        /// </summary>
        FieldIconProperty Icon { get; set; }

        /// <summary>
        /// The icon's name as written in the definition, for example "platform:field/phone".
        /// </summary>
        string IconName { get; set; }
    }
}
