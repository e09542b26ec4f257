/*
 * Sets default values for a new receipt. The voucher date is the provider's Today, the status is
 * the STATUSOPEN value, and the statistic factor is the possible value whose database value is 0.
 */
using VelreRa.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    public class GwReceiptObjectInitializer : ObjectTypeInitializerBase
    {
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        public GwReceiptObjectInitializer(IDateTimeInfoProvider dateTimeInfoProvider)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }

        protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            // This uses the provider's Today property directly, while the holiday initializer
            // takes Now.Date instead.
            CheckRightAndSetValue(coreDataObject, FieldNames.Receipt.VoucherDate, _dateTimeInfoProvider.Today);
            CheckRightAndSetValue(coreDataObject, FieldNames.Receipt.Status, "STATUSOPEN");

            // FindByDatabaseValue matches on the stored value rather than on position, so the
            // choice does not depend on the order of the possible values.
            CheckRightAndSetSuggestedValue(
                coreDataObject, FieldNames.Receipt.StatisticFactor, possibleValues => possibleValues.FindByDatabaseValue(0));
        }
    }
}
