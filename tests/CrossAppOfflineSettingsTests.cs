/*
 * End-to-end tests of the offline settings: each test starts the host behind the licence check
 * against the class's CRM server fixture, over a new temporary data directory. Each one first
 * turns the offline switch on in the settings. It then walks through the app with Shows steps,
 * each naming a command for the host and the texts expected in its output. The host is killed and
 * the directory deleted in finally, so a failed step leaves no process or files behind.
 */
using System.IO;
using System.Text;
using DorvaLin.Core.Base.Resource.Strings;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The offline settings behind the licence check (021 Modules/Widgets/Settings/Offline).
    /// </summary>
    public class CrossAppOfflineSettingsTests : IClassFixture<CrmServerFixture>
    {
        /// <summary>
        /// xUnit creates the fixture once and hands the same server to every test in this class.
        /// </summary>
        private readonly CrmServerFixture _server;

        public CrossAppOfflineSettingsTests(CrmServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// With offline on, the sync details page shows the synced records; with the dossier sync on, the dossier
        /// types dialog lists the server's types; the type chosen there is kept (the dialog shows it chosen, first,
        /// when it opens again).
        /// </summary>
        [Fact]
        public void TheSyncDetailsShowTheSyncedRecordsAndTheDossierTypesChosenAreKept()
        {
            // A fresh directory per test means the offline switch starts off and no record is
            // marked yet, which the unchecked "[ ]" expectations below rely on.
            var data = Directory.CreateTempSubdirectory("gw-offline-settings-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Settings", "[ ] #settingsOfflineSwitch");
                // Turning offline on reveals the dossier sync switch, itself unchecked, and the
                // last-sync line reading today.
                Shows(host, output, "tap #settingsOfflineSwitch", "[ ] #settingsDossierSyncSwitch", $"{Strings.SettingsLastSyncText}: {Strings.Today}");
                Shows(host, output, "tap #settingsSyncDetailsButton", $"[SimpleRenderableView] {Strings.SettingsSyncStatusDatasetRecords} | ");
                // The sync details open in a dialog, which is cancelled before the dossier switch
                // behind it is tapped.
                Shows(host, output, "tap Dialog cancel");
                Shows(host, output, "tap #settingsDossierSyncSwitch", "#settingsDossierSyncTypesButton");
                // Items sharing an id are numbered from the second on: the label without a suffix
                // is the first item, Addresses, and ".2" is the second, Appointments.
                Shows(host, output, "tap #settingsDossierSyncTypesButton", "Addresses  #multipleChoiceSelectorItemLabel\n", "Appointments  #multipleChoiceSelectorItemLabel.2");
                Shows(host, output, "tap Appointments", "Appointments  #multipleChoiceSelectorItemLabel.2\n  [x] #multipleChoiceSelectorItemCheckBox.2");
                Shows(host, output, "tap Dialog OK button");
                // On reopening, Appointments is the unsuffixed first label with its checkbox
                // ticked; the trailing newline makes sure the checkbox id ends there and is not
                // ".2".
                Shows(host, output, "tap #settingsDossierSyncTypesButton", "Appointments  #multipleChoiceSelectorItemLabel\n  [x] #multipleChoiceSelectorItemCheckBox\n");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// With offline on, a long-tapped address's radial menu toggles its offline mark: marked (a favourite), then
        /// unmarked again.
        /// </summary>
        [Fact]
        public void TheRadialMenuMarksAndUnmarksARecordOffline()
        {
            var data = Directory.CreateTempSubdirectory("gw-offline-settings-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Settings", "[ ] #settingsOfflineSwitch");
                Shows(host, output, "tap #settingsOfflineSwitch", "[ ] #settingsDossierSyncSwitch");
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Addresses  #AppSelectorItemLabelId");
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                // Two rounds over the same record: the first toggle must report the mark
                // notification and the second the unmark one, so the radial entry changes state
                // each time.
                foreach (var notification in new[] { Strings.NotificationMarkAsFavourite, Strings.NotificationUnmarkAsFavourite })
                {
                    // Every round opens the radial menu again with a long tap on Hoffmann.
                    Shows(host, output, "longtap Hoffmann", Strings.RadialMenuToggleOffline + "  #radialmenu_text");
                    Shows(host, output, "tap " + Strings.RadialMenuToggleOffline, notification);
                }
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// The address views list (the seed's "Address views" app) ends with the favourites entry while offline is on;
        /// it lists the records marked offline, here Hoffmann and not Schulz.
        /// </summary>
        [Fact]
        public void TheFavouritesViewListsTheRecordsMarkedOffline()
        {
            var data = Directory.CreateTempSubdirectory("gw-offline-settings-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(_server, data, output);
            try
            {
                Shows(host, output, "tap Settings", "[ ] #settingsOfflineSwitch");
                Shows(host, output, "tap #settingsOfflineSwitch", "[ ] #settingsDossierSyncSwitch");
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Addresses  #AppSelectorItemLabelId");
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "longtap Hoffmann", Strings.RadialMenuToggleOffline + "  #radialmenu_text");
                // Hoffmann is marked offline here; Schulz is left unmarked, which the check at the
                // end relies on.
                Shows(host, output, "tap " + Strings.RadialMenuToggleOffline, Strings.NotificationMarkAsFavourite);
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Address views  #AppSelectorItemLabelId");
                Shows(host, output, "tap Address views", Strings.FavoritesViewText + "  #itemMainText");
                // The output length is taken before the favourites are opened, so the later check
                // reads only what that list adds and not the earlier screens.
                int from;
                // The host's output is written while the test reads it, so every read of it takes
                // the same lock.
                lock (output)
                {
                    from = output.Length;
                }
                Shows(host, output, "tap " + Strings.FavoritesViewText, "Hoffmann  #itemMainText");
                lock (output)
                {
                    Assert.DoesNotContain("Schulz", output.ToString(from, output.Length - from));
                }
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }
    }
}
