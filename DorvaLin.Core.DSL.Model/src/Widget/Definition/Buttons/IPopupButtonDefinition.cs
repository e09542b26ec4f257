/*
 * Button that owns one child widget and has a separate translatable caption for its popup.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Buttons
{
    public interface IPopupButtonDefinition : IAbstractButtonDefinition, ISingleChildOwnerWidgetDefinition
    {
        TranslationProperty PopupCaption { get; set; }
    }
}
