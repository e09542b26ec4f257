/*
 * Supplies the names of three object types (Task, Expenses, Lead) and of address, postal box,
 * task, quantity unit and expenses fields through one interface, so code reads them here rather
 * than hard-coding them.
 */
namespace LorleRix.DomainEntity
{
    public interface IProductSpecificNamesRepository
    {
        ObjectTypeName Task { get; }

        ObjectTypeName Expenses { get; }

        ObjectTypeName Lead { get; }

        FieldName AddressStandardAddressIndex { get; }

        FieldName AddressStandardEmailIndex { get; }

        /// <summary>
        /// This is the only member typed as IndexedFieldName; the other field names are plain
        /// FieldName.
        /// </summary>
        IndexedFieldName AddressStandardPhoneIndex { get; }

        FieldName AddressGender { get; }

        FieldName PostalBoxTown { get; }

        FieldName PermittedContactMethod { get; }

        FieldName AddressKeepSynchronized { get; }

        FieldName Deactivated { get; }

        FieldName AddressImageGuid { get; }

        FieldName AddressBranch { get; }

        FieldName TaskStart { get; }

        FieldName TaskEnd { get; }

        FieldName OpportunityPositionQuantityUnit { get; }

        FieldName ProductQuantityUnit { get; }

        /// <summary>
        /// The expenses group below covers the user, start and end dates, overnight stay, the
        /// private flag, kilometre counts (total, end, start) and internal and external kilometre
        /// prices.
        /// </summary>
        FieldName ExpensesUserName { get; }

        FieldName ExpensesStartDate { get; }

        FieldName ExpensesEndDate { get; }

        FieldName ExpensesOvernightStay { get; }

        FieldName ExpensesPrivate { get; }

        FieldName ExpensesCountKm { get; }

        FieldName ExpensesCountKmEnd { get; }

        FieldName ExpensesCountKmStart { get; }

        FieldName ExpensesPriceKmInternal { get; }

        FieldName ExpensesPriceKmExternal { get; }
    }
}
