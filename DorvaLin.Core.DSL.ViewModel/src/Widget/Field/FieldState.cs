/*
 * Grades a field's state as default, warning or error.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public enum FieldState
    {
        Default,
        Warning,
        Error
    }
}
