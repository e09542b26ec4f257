/*
 * Builds the sync details form by registering one renderable widget whose view model is filled
 * from the application's sync summary. Known summary sources become named, colored sync sets with
 * a status text, and the global limit becomes the capacity. A warning text is chosen when the
 * summed counts reach that limit. Each helper reads the summary on its own.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Form.Custom;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Rendering.Renderer;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings.Offline
{
    public class SyncDetailsFormContent : ICustomFormContent
    {
        private const string SOURCE_FAVORITES = "favorites";
        private const string SOURCE_VIEW_FAVORITES = "viewFavorites";
        private const string SOURCE_COCKPIT = "cockpit";
        private const string SOURCE_DOSSIER = "dossier";

        private readonly IApplicationStates _applicationStates;

        public SyncDetailsFormContent(IApplicationStates applicationStates)
        {
            _applicationStates = applicationStates;
        }

        public void Configure(ICustomFormConfigurator configurator)
        {
            // The view model is only created when the configurator invokes these callbacks, not
            // when Configure itself runs.
            configurator.WithRootWidget(() =>
            {
                configurator.AddRenderableWidget(() => new SyncDetailsRenderer(), CreateSyncDetailsViewModel());
            });
        }

        public void OnFormCreated(ICustomForm customForm)
        {
        }

        public void OnFormUnloading()
        {
        }

        private SyncDetailsViewModel CreateSyncDetailsViewModel()
        {
            return new SyncDetailsViewModel(
                GetSyncStatusMessage(),
                GetOfflineDataLimit(),
                GetSyncSetInfos().ToArray()
            );
        }

        /// <summary>
        /// Yields sets in a fixed order (favorites, view favorites, cockpit, dossier), each with
        /// its own bar color. Missing sources are skipped and other keys are ignored. Without a
        /// summary or sources nothing is yielded.
        /// </summary>
        private IEnumerable<SyncSetInfo> GetSyncSetInfos()
        {
            var summary = _applicationStates.SyncSummary.Value;

            if (summary?.Sources == null)
                yield break;

            if (summary.Sources.TryGetValue(SOURCE_FAVORITES, out var listView))
                yield return CreateSyncSetInfo(Strings.SettingsSyncStatusDatasetRecords, Colors.SyncStatusDialogBarColor1, listView);

            if (summary.Sources.TryGetValue(SOURCE_VIEW_FAVORITES, out var formView))
                yield return CreateSyncSetInfo(Strings.SettingsSyncStatusDatasetViewContent, Colors.SyncStatusDialogBarColor2, formView);

            if (summary.Sources.TryGetValue(SOURCE_COCKPIT, out var cockpit))
                yield return CreateSyncSetInfo(Strings.SettingsSyncStatusDatasetCockpit, Colors.SyncStatusDialogBarColor3, cockpit);

            if (summary.Sources.TryGetValue(SOURCE_DOSSIER, out var dossier))
                yield return CreateSyncSetInfo(Strings.SettingsSyncStatusDatasetDossier, Colors.SyncStatusDialogBarColor4, dossier);
        }

        private SyncSetInfo CreateSyncSetInfo(string name, Color color, SyncOperationSummarySource source)
        {
            return new SyncSetInfo(
                name,
                GetSyncSetInfoStatus(source),
                color,
                source.Count
            );
        }

        private string GetSyncSetInfoStatus(SyncOperationSummarySource source)
        {
            var count = source.Count;

            // Zero records means not synchronized, whatever Complete says.
            if (count == 0)
                return Strings.SettingsSyncStatusDatasetNotSynchronized;

            // For example, 3 records with Complete false give the plural partial text with 3
            // formatted in; exactly one record uses the singular text without a count.
            if (!source.Complete)
            {
                return count == 1
                    ? Strings.SettingsSyncStatusDatasetOnePartiallySynchronized
                    : string.Format(Strings.SettingsSyncStatusDatasetMultiplePartiallySynchronized, count);
            }

            return count == 1
                ? Strings.SettingsSyncStatusDatasetOneFullySynchronized
                : string.Format(Strings.SettingsSyncStatusDatasetMultipleFullySynchronized, count);
        }

        private string GetSyncStatusMessage()
        {
            // An empty string, not null, is returned when the limit is not reached.
            return OfflineDataLimitReached() ? Strings.SettingsSyncStatusOfflineRecordsLimitReachedWarningMessage : string.Empty;
        }

        private bool OfflineDataLimitReached()
        {
            var summary = _applicationStates.SyncSummary.Value;

            if (summary?.Sources == null)
                return false;

            // The sum covers every source key, including ones not turned into sets, so it can
            // exceed the total of the drawn sets.
            var total = summary.Sources.Sum(kv => kv.Value.Count);

            // Reaching the limit exactly counts, e.g. 500 records against a limit of 500; with a
            // limit of 0 any present sources count as reached.
            return total >= summary.GlobalLimit;
        }

        private int GetOfflineDataLimit()
        {
            // Falls back to 0 when there is no summary.
            return _applicationStates.SyncSummary.Value?.GlobalLimit ?? 0;
        }
    }
}
