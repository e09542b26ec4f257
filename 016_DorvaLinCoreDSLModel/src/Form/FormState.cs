namespace DorvaLin.Core.DSL.Model.Form
{
    /// <summary>
    /// Read is the zero value, so default(FormState) and an uninitialized field of this type mean
    /// read mode.
    /// </summary>
    public enum FormState
    {
        Read,
        Edit
    }
}
