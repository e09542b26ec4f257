namespace DorvaLin.Core.DSL.Model.Form
{
    /// <summary>
    /// Read is the zero value, so default(FormState) and an uninitialized field of this type mean
    /// read mode. View is another name for Read; Unspecified is the state of a widget outside any
    /// form.
    /// </summary>
    public enum FormState
    {
        Read,
        Edit,
        Unspecified,
        /// <summary>
        /// A search form (another version's mode; NewLeadCustomerFromBusinessCardCommandHandler is not offered in one).
        /// </summary>
        Search,
        View = Read
    }
}
