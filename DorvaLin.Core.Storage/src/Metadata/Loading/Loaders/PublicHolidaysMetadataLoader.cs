/*
 * Provides the public holidays that fall inside a half-open date interval, preferring the locally
 * stored collection and falling back to the online backend. GetAsync reads every stored holiday
 * and keeps those inside the interval through Filter. It treats the stored data as unusable when
 * its years do not span the interval's years. Any failure on the local path leads to
 * LoadOnlineSafeAsync, which asks the backend for just the interval and turns its errors into
 * metadata exceptions. Both paths use the interval fixed in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Metadata.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using NotSupportedOnBackendException = LorleRix.Backend.Exceptions.NotSupportedOnBackendException;

namespace DorvaLin.Core.Storage.Metadata.Loading.Loaders
{
    internal class PublicHolidaysMetadataLoader : MetadataLoader<PublicHolidayCollection>
    {
        private readonly IMetadataStorageRepository _metadataStorageRepository;
        private readonly IOnlineBackend _onlineBackend;

        /// <summary>
        /// Inclusive lower bound of the interval, compared with each holiday's full date including
        /// the time of day.
        /// </summary>
        private readonly DateTime _intervalStart;
        // Does NOT include this date
        private readonly DateTime _intervalEnd;

        public PublicHolidaysMetadataLoader(
            IMetadataLoaderController loaderController,
            IMetadataStorageRepository metadataStorageRepository,
            IOnlineBackend onlineBackend,
            DateTime intervalStart,
            // NOT including this date in final result.
            DateTime intervalEnd
            )
        {
            _metadataStorageRepository = metadataStorageRepository;
            _onlineBackend = onlineBackend;

            _intervalStart = intervalStart;
            _intervalEnd = intervalEnd;
        }

        protected override IMetadataStorage<PublicHolidayCollection> GetStorage()
        {
            return _metadataStorageRepository.GetPublicHolidays();
        }

        public override async Task<PublicHolidayCollection> GetAsync(string knownEtag = null,
            CancellationToken? cancellationToken = null)
        {
            try
            {
                PublicHolidayCollection allPublicHolidays =
                    await Storage.LoadAsync();

                PublicHolidayCollection filteredPublicHolidays = Filter(
                    allPublicHolidays, _intervalStart, _intervalEnd, out bool dataIncomplete);

                // Throwing here reuses the catch below, so incomplete local data goes online by
                // the same route as missing data.
                if (dataIncomplete)
                    throw new MetadataNotStoredException();

                return filteredPublicHolidays;
            }
            catch (MetadataNotStoredException)
            {
                return await LoadOnlineSafeAsync(cancellationToken);
            }
            catch
            {
                // Provide filtered data if possible.
                return await LoadOnlineSafeAsync(cancellationToken);
            }
        }

        private PublicHolidayCollection Filter(
            PublicHolidayCollection allPublicHolidays,
            DateTime intervalStart,
            DateTime intervalEnd, out bool dataIncomplete
            )
        {
            // Tracks the earliest and latest year among all stored holidays, not only the kept
            // ones, to judge whether storage covers the interval.
            int? minYear = null;
            int? maxYear = null;
            List<PublicHoliday> phs = new List<PublicHoliday>();
            foreach (PublicHoliday ph in allPublicHolidays)
            {
                if (!minYear.HasValue || minYear.Value > ph.Date.Year)
                {
                    minYear = ph.Date.Year;
                }

                if (!maxYear.HasValue || maxYear.Value < ph.Date.Year)
                {
                    maxYear = ph.Date.Year;
                }

                if (ph.Date >= intervalStart && ph.Date < intervalEnd)
                {
                    phs.Add(ph);
                }
            }

            // Coverage is judged by whole years. With stored years 2023 to 2025 and an interval
            // from 2024-03-01 to 2025-06-01, the data counts as complete. An empty store leaves
            // minYear null and is always incomplete.
            dataIncomplete = !minYear.HasValue || minYear.Value > intervalStart.Year ||
                             !maxYear.HasValue || maxYear.Value < intervalEnd.Year;

            return new PublicHolidayCollection(phs);
        }

        private async Task<PublicHolidayCollection> LoadOnlineSafeAsync(CancellationToken? cancellationToken)
        {
            try
            {
                return await LoadOnlineAsync(cancellationToken: cancellationToken);
            }
            catch (NotSupportedOnBackendException)
            {
                // Online backend does not support loading of public holidays.
                throw new MetadataNotSupportedException();
            }
            catch (OperationCanceledException)
            {
                // Rethrown ahead of the general catch so that cancellation reaches the caller
                // unwrapped rather than as a loading failure.
                throw;
            }
            catch (Exception e)
            {
                // The original error is kept as the inner exception.
                throw new MetadataLoadingException("Failed to load public holidays from the server.", e);
            }
        }

        /// <summary>
        /// The online result is returned without passing through Filter, so the interval sent here
        /// is its only bound.
        /// </summary>
        protected override async Task<PublicHolidayCollection> LoadOnlineAsync(string knownEtag = null,
            CancellationToken? cancellationToken = null) =>
            await _onlineBackend.GetPublicHolidays(_intervalStart, _intervalEnd, knownEtag, cancellationToken);
    }
}
