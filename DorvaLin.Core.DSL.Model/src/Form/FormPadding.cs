/*
 * Padding choice for a form, where Default is the zero value.
 */
namespace DorvaLin.Core.DSL.Model.Form
{
    public enum FormPadding
    {
        Default,
        None,
    }
}
