/*
 * Gives named access to the server's object type names: most properties return a fixed name, while
 * Task, Expenses and Lead ask the product-specific repository on every read. The repository is
 * static state shared by the whole process, so it must be set before any of those three are read,
 * and setting it again changes what later reads return.
 */
namespace LorleRix.DomainEntity
{
    /// <summary>
    /// Static catalogue of the server's object type names. Task, Expenses and Lead differ between
    /// the products and come from the product-specific repository, which the host sets at start.
    /// </summary>
    public static class ObjectTypeNames
    {
        /// <summary>
        /// Backs the property and stays null until the setter runs; setting null puts it back in
        /// that state, so the next product-specific read throws.
        /// </summary>
        private static IProductSpecificNamesRepository _productSpecificNamesRepository;

        /// <summary>
        /// Reading a product-specific name before the repository is set throws
        /// NameRepositoryNotInitializedException.
        /// </summary>
        public static IProductSpecificNamesRepository ProductSpecificNamesRepository
        {
            // The getter is private, so outside code can set the repository but never read it
            // back; only the three product-specific properties below read it.
            private get
            {
                if (_productSpecificNamesRepository == null)
                {
                    throw new NameRepositoryNotInitializedException();
                }
                return _productSpecificNamesRepository;
            }
            set { _productSpecificNamesRepository = value; }
        }

        /// <summary>
        /// Each property is expression-bodied, so its expression is evaluated again on every read
        /// rather than stored.
        /// </summary>
        public static ObjectTypeName Address => "ADDRESS";
        public static ObjectTypeName Appointment => "APPOINTMENT";
        public static ObjectTypeName Document => "DOCUMENT";
        public static ObjectTypeName Todo => "TODO";
        /// <summary>
        /// Task, Expenses and Lead go through the private getter and so throw
        /// NameRepositoryNotInitializedException while the repository is unset; the other names
        /// never touch it.
        /// </summary>
        public static ObjectTypeName Task => ProductSpecificNamesRepository.Task;
        public static ObjectTypeName Expenses => ProductSpecificNamesRepository.Expenses;
        public static ObjectTypeName Lead => ProductSpecificNamesRepository.Lead;
        public static ObjectTypeName Project => "PROJECT";
        public static ObjectTypeName PhoneCall => "GWPHONECALL";
        public static ObjectTypeName Opportunity => "GWOPPORTUNITY";
        public static ObjectTypeName OpportunityPosition => "GWOPPORTUNITYPOS";
        public static ObjectTypeName TimeRecord => "ITDTIME";
        public static ObjectTypeName EMail => "EMAILSTORE";
        /// <summary>
        /// EmailDistributionList and DistributionList hold the same name, so code comparing against
        /// either sees the same object type.
        /// </summary>
        public static ObjectTypeName EmailDistributionList => "GWDISTRIBUTION";
        public static ObjectTypeName DistributionList => "GWDISTRIBUTION";
        public static ObjectTypeName DistributionListMember => "GWDISTRIBUTIONMEMBER";
        public static ObjectTypeName Holiday => "HOLIDAY";
        public static ObjectTypeName Product => "BSPRODUCT";
        public static ObjectTypeName ProductGroup => "BSPRODUCTGROUP";
        public static ObjectTypeName ProductPrice => "PRODUCTPRICE";
        public static ObjectTypeName ProductVersion => "ITDPRODUCTVERSION";
        public static ObjectTypeName ProductUsage => "ITDPRODUSAGE";
        public static ObjectTypeName ServiceAgreement => "ITDSA";
        public static ObjectTypeName Receipt => "BSVOUCHER";
        public static ObjectTypeName ReceiptPosition => "BSVOUCHERPOS";
        public static ObjectTypeName Article => "BSARTICLE";
        public static ObjectTypeName Questionnaire => "GWQUESTIONAIRE";
        public static ObjectTypeName Report => "GWREPORT";
        public static ObjectTypeName Event => "EVENT";
        public static ObjectTypeName EventRegistration => "EVENTREGISTRATION";
        public static ObjectTypeName Tranche => "ITDTRANCHE";
        public static ObjectTypeName ResourcePlan => "ITDRESPLAN";
        public static ObjectTypeName Target => "ITDTARGET";
        public static ObjectTypeName Risk => "ITDRISK";
        public static ObjectTypeName ExternalCost => "ITDEXTERNALCOST";
        public static ObjectTypeName Campaign => "CAMPAIGN";
        public static ObjectTypeName Standard => "STANDARD";
    }
}
