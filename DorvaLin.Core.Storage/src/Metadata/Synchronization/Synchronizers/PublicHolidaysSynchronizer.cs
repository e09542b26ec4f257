/*
 * Loads public holidays from ten years before to ten years after the provider's current time, then
 * caches them in the public holidays metadata storage.
 */
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Util;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using DorvaLin.Core.Storage.Common.Backend;

namespace DorvaLin.Core.Storage.Metadata.Synchronization.Synchronizers
{
    internal sealed class PublicHolidaysSynchronizer : MetadataSynchronizerBase<PublicHolidayCollection>
    {
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        public PublicHolidaysSynchronizer(IOnlineBackend onlineBackend, ILocalBackend localBackend, 
            IDateTimeInfoProvider dateTimeInfoProvider)
            : base(onlineBackend, localBackend)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }

        protected override async Task<PublicHolidayCollection> LoadOnlineAsync(string cachedEtag, CancellationToken? cancellationToken)
        {
            // Now is read twice, so the two bounds can differ by the time elapsed between the
            // reads. The window spans about twenty years in all.
            var lowerBoundDateToLoad = _dateTimeInfoProvider.Now.AddYears(-10);
            var upperBountDateToLoad = _dateTimeInfoProvider.Now.AddYears(10);
            // The cached etag is sent along with the date range.
            var publicHolidays = await OnlineBackend.GetPublicHolidays(lowerBoundDateToLoad, upperBountDateToLoad, cachedEtag, cancellationToken);
            Logger.Info("successfully synced the public holidays");
            return publicHolidays;
        }

        protected override IMetadataStorage<PublicHolidayCollection> GetMetadataStorage()
        {
            return MetadataStorages.GetPublicHolidays();
        }
    }
}
