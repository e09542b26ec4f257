/*
 * Synchronizes the public holiday collection for a time window around the current moment, read
 * from the injected date-time provider. Storing, reading and removal go through the metadata
 * database handler, while MetadataSynchronizerBase sets the order of the steps.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Util;
using LorleRix.Backend.Interface;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    internal sealed class PublicHolidaysSynchronizer : MetadataSynchronizerBase<PublicHolidayCollection>
    {
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        public PublicHolidaysSynchronizer(IOnlineBackend onlineBackend, IMetadataDatabaseHandler metadataDatabaseHandler, IDateTimeInfoProvider dateTimeInfoProvider) : base(onlineBackend, metadataDatabaseHandler)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }

        protected override async Task<PublicHolidayCollection> LoadStoredObject()
        {
            return await MetadataDatabaseHandler.GetPublicHolidays();
        }

        protected override async Task<PublicHolidayCollection> LoadOnline(string cachedEtag, System.Threading.CancellationToken? cancellationToken)
        {
            // The window runs from ten years before now to ten years after, twenty years in all.
            // Now is read twice, so the two bounds come from two separate readings of the
            // provider.
            var from = _dateTimeInfoProvider.Now.AddYears(-10);
            var to = _dateTimeInfoProvider.Now.AddYears(10);
            var holidays = await OnlineBackend.GetPublicHolidays(@from, to, cachedEtag, cancellationToken);
            Logger.Info("successfully synced the public holidays");
            return holidays;
        }

        protected override async Task StoreOffline(PublicHolidayCollection updatedObject)
        {
            await MetadataDatabaseHandler.StorePublicHolidays(updatedObject);
        }

        protected override async Task RemoveCachedObject()
        {
            await MetadataDatabaseHandler.RemovePublicHolidays();
        }
    }
}
