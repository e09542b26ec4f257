/*
 * Kinds of form event, where Edit is the zero value and so the default.
 */
namespace DorvaLin.Core.DSL.Model.Form.Event
{
    public enum FormEventType
    {
        Edit,
        Change,
        Apply,
    }
}
