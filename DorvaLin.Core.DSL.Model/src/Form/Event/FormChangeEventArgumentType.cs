/*
 * Tells whether a form change event's argument is a field or a context item.
 */
namespace DorvaLin.Core.DSL.Model.Form.Event
{
    public enum FormChangeEventArgumentType
    {
        Field,
        ContextItem,
    }
}
