/*
 * Two implementations of the same name repository map each object type and field the code needs to
 * the name that one server product uses. A caller reads a member from the repository that fits the
 * server and gets an ObjectTypeName, FieldName or IndexedFieldName built from the string literal.
 * Each property is evaluated on every access, so the IndexedFieldName members return a new
 * instance each time.
 */
namespace LorleRix.DomainEntity
{
    /// <summary>
    /// Object type and field names of the gW product (genesisWorld server). Names with a GW or
    /// ITD prefix are columns of the gW customising and its ITD module.
    /// </summary>
    public class GwProductSpecificNamesRepository : IProductSpecificNamesRepository
    {
        public ObjectTypeName Task => "TASK";

        public ObjectTypeName Expenses => "ITDSPESEN";

        public ObjectTypeName Lead => "GWSLLEAD";

        public FieldName AddressStandardAddressIndex => "GWSTANDARDADDRESS";

        public FieldName AddressStandardEmailIndex => "GWSTANDARDEMAIL";

        /// <summary>
        /// Pairs the field name with the index 2, and the open product uses the same index.
        /// </summary>
        public IndexedFieldName AddressStandardPhoneIndex => new IndexedFieldName("GWSTANDARDPHONEINDEX", 2);

        public FieldName AddressGender => "GWGENDER";

        public FieldName PostalBoxTown => "POBOXTOWN";

        public FieldName PermittedContactMethod => "GWPERMITTEDCONTACTMETHOD";

        public FieldName AddressKeepSynchronized => "GWKEEPCONTACTSYNCHRON";

        public FieldName Deactivated => "GWDEACTIVATED";

        public FieldName AddressImageGuid => "GWIMAGEGUID";

        public FieldName AddressBranch => "GWBRANCH";

        /// <summary>
        /// In this product the task start and end names equal the expense start and end names
        /// (START_DT, END_DT).
        /// </summary>
        public FieldName TaskStart => "START_DT";

        public FieldName TaskEnd => "END_DT";

        /// <summary>
        /// Differs from ProductQuantityUnit here, while the open product uses QUANTITYUNIT for
        /// both.
        /// </summary>
        public FieldName OpportunityPositionQuantityUnit => "GWQUANTITYUNIT";

        public FieldName ProductQuantityUnit => "QUANTITYUNIT";

        public FieldName ExpensesUserName => "ITDUSERNAME";

        public FieldName ExpensesStartDate => "START_DT";

        public FieldName ExpensesEndDate => "END_DT";

        public FieldName ExpensesOvernightStay => "GWOVERNIGHTSTAY";

        public FieldName ExpensesPrivate => "GWPRIVATE";

        /// <summary>
        /// The kilometre and price fields below carry the same names in both products.
        /// </summary>
        public FieldName ExpensesCountKm => "COUNTKM";

        public FieldName ExpensesCountKmEnd => "COUNTKMEND";

        public FieldName ExpensesCountKmStart => "COUNTKMSTART";

        public FieldName ExpensesPriceKmInternal => "PRICEKMINTERNAL";

        public FieldName ExpensesPriceKmExternal => "PRICEKMEXTERNAL";
    }

    /// <summary>
    /// Object type and field names of the open product (TortaVel / PIA server), which uses the
    /// plain names without the gW prefixes.
    /// </summary>
    public class OpenProductSpecificNamesRepository : IProductSpecificNamesRepository
    {
        /// <summary>
        /// The object type names do not follow the prefix rule: gW's TASK is ITDTASK here, and
        /// ITDSPESEN is EXPENSES.
        /// </summary>
        public ObjectTypeName Task => "ITDTASK";

        public ObjectTypeName Expenses => "EXPENSES";

        public ObjectTypeName Lead => "LEAD";

        public FieldName AddressStandardAddressIndex => "STANDARDADDRESS";

        public FieldName AddressStandardEmailIndex => "STANDARDEMAIL";

        public IndexedFieldName AddressStandardPhoneIndex => new IndexedFieldName("STANDARDPHONEINDEX", 2);

        public FieldName AddressGender => "GENDER";

        /// <summary>
        /// POBOXTOWN carries no prefix in either product.
        /// </summary>
        public FieldName PostalBoxTown => "POBOXTOWN";

        public FieldName PermittedContactMethod => "PERMITTEDCONTACTMETHOD";

        public FieldName AddressKeepSynchronized => "KEEPCONTACTSYNCHRON";

        public FieldName Deactivated => "DEACTIVATED";

        public FieldName AddressImageGuid => "IMAGEGUID";

        public FieldName AddressBranch => "BRANCH";

        /// <summary>
        /// Task and expense dates share STARTDATE and ENDDATE in this product as well.
        /// </summary>
        public FieldName TaskStart => "STARTDATE";

        public FieldName TaskEnd => "ENDDATE";

        public FieldName OpportunityPositionQuantityUnit => "QUANTITYUNIT";

        /// <summary>
        /// Same name as OpportunityPositionQuantityUnit here.
        /// </summary>
        public FieldName ProductQuantityUnit => "QUANTITYUNIT";

        public FieldName ExpensesUserName => "USERNAME";

        public FieldName ExpensesStartDate => "STARTDATE";

        public FieldName ExpensesEndDate => "ENDDATE";

        public FieldName ExpensesOvernightStay => "OVERNIGHTSTAY";

        public FieldName ExpensesPrivate => "PRIVATE";

        public FieldName ExpensesCountKm => "COUNTKM";

        public FieldName ExpensesCountKmEnd => "COUNTKMEND";

        public FieldName ExpensesCountKmStart => "COUNTKMSTART";

        public FieldName ExpensesPriceKmInternal => "PRICEKMINTERNAL";

        public FieldName ExpensesPriceKmExternal => "PRICEKMEXTERNAL";
    }
}
