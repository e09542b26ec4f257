/*
 * Exercises record creation, editing, deletion and field behaviour end to end. Most tests start an
 * in-process CRM server on a free loopback port and launch the app host against it through
 * BehindLicence.Start, each with its own temp data directory and a shared StringBuilder that
 * collects the host's output. Each Shows step passes that host and output, a command string and
 * the texts the step expects to follow it. Some tests then query the server's REST API with Basic
 * authentication to check what was stored. Two tests need no server: they build stub type
 * definitions and records through TestRecords.Factory and call an accessor or a save listener
 * directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Setting.Server;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes.Accessors;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using VelreRa.Util;
using Xunit;
using static DorvaLin.Tests.AndroidGwStartTests;
using static DorvaLin.Tests.DslViewModelAddressDuplicateCheckTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Creating and editing records behind the licence check.
    /// </summary>
    public class DslViewModelRecordEditingTests
    {
        /// <summary>
        /// The task list's new command opens a new task's form; its save refuses the empty mandatory subject and, with
        /// one (Save chosen from the overflow menu while the subject is still in edit), creates the task on the server, which the list shows when it is opened again. It creates a task, so it runs on
        /// its own CRM server replacement.
        /// </summary>
        [Fact]
        public async Task ANewTaskNeedsItsSubjectAndIsCreatedOnTheServer()
        {
            // Port 0 lets the operating system pick a free port, so each test gets its own server
            // and the tests' data changes stay apart; await using stops and disposes the server
            // when the method ends.
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            // The server must be started before its bound address can be read on the next line.
            await server.StartAsync();
            // IServerAddressesFeature lists the addresses the server actually bound, so the chosen
            // port appears here rather than the 0 passed in; First takes the only one configured.
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            // CreateTempSubdirectory makes a fresh, uniquely named directory with the given
            // prefix, so the host starts without data left by an earlier run.
            var data = Directory.CreateTempSubdirectory("gw-editing-").FullName;
            // The host writes its output into this buffer while the steps read it, which is why
            // the checks that read it directly take a lock on it.
            var output = new StringBuilder();
            // The host is disposed by using at the end, but it is also killed explicitly in the
            // finally block below.
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                // Opening the task list and seeing a seeded task confirms the list has loaded from
                // the server before the menu is used.
                Shows(host, output, "tap Tasks", "Call back Mira Wagner");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New task");
                // The caption watermark of the subject field shows the new form opened with the
                // field still empty.
                Shows(host, output, "tap New task", "Subject  #CaptionWatermark");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                // Saving with the mandatory subject empty must not reach the server; the step
                // expects the error dialog's title and the validation-issues message.
                Shows(host, output, "tap Save", "-- dialog: " + Strings.ErrorTitle, Strings.ErrorMessageHasValidationIssues);
                // Dismissing the error dialog returns to the unsaved form, so the subject can
                // still be filled in.
                Shows(host, output, "tap " + Strings.DialogOkButtonText);
                // Tapping the label container turns the read-only label into an editable text
                // field, which the step expects as "[field #Value]".
                Shows(host, output, "tap #ValueLabelContainer", "[field #Value]");
                Shows(host, output, "type #Value Prepare fair");
                // Save is chosen while the typed subject is still in edit, so the save must take
                // the pending text into the record.
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                // The creation notification appears only after a successful save of a new record.
                Shows(host, output, "tap Save", Strings.NotificationSucessfulObjectCreation);
                // Navigating home and reopening the list forces a fresh load, so the new task's
                // appearance reflects the server and not the open form.
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Tasks  #AppSelectorItemLabelId");
                Shows(host, output, "tap Tasks", "Prepare fair  #itemMainText");
            }
            finally
            {
                // The host is killed before the data directory is deleted, so the process no
                // longer works on that directory while it is removed recursively.
                host.Kill();
                // The recursive flag removes the directory together with everything the host wrote
                // into it.
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// The address list's new company command opens a company's form; its save creates the company on the server,
        /// which the list shows when it is opened again. It creates a company, so it runs on its own CRM server replacement.
        /// </summary>
        [Fact]
        public async Task ANewCompanyIsCreatedOnTheServer()
        {
            // Same per-test server setup as the task test: a fresh server on an OS-chosen loopback
            // port.
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-editing-").FullName;
            var output = new StringBuilder();
            // The host gets its own data directory and output buffer for this test.
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                // Waiting for a seeded address confirms the list has loaded before its menu is
                // opened.
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New company");
                // The company field of a new company form is the third caption watermark on the
                // form, hence the suffixed selector.
                Shows(host, output, "tap New company", "Company  #CaptionWatermark.3");
                // The third label container is the company field, matching the watermark found in
                // the step before.
                Shows(host, output, "tap #ValueLabelContainer.3", "[field #Value]");
                Shows(host, output, "type #Value Becker Werkzeuge");
                // Tapping the first container leaves the company field, which ends its editing and
                // shows the typed name as a label.
                Shows(host, output, "tap #ValueLabelContainer", "Becker Werkzeuge  #ValueLabel");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                // A company name that matches no existing address is expected to save straight
                // through, with no duplicate check in between.
                Shows(host, output, "tap Save", Strings.NotificationSucessfulObjectCreation);
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Addresses  #AppSelectorItemLabelId");
                // After reopening the list the new company shows in the item's secondary text line
                // rather than the main one.
                Shows(host, output, "tap Addresses", "Becker Werkzeuge  #itemSecondaryText");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// The address form's delete (edit mode) asks its question and, confirmed, deletes the address on the server: the
        /// list, opened again, no longer shows it. It deletes Wagner, so it runs on its own CRM server replacement.
        /// </summary>
        [Fact]
        public async Task DeletingAnAddressAsksAndRemovesItFromTheServer()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-editing-").FullName;
            var output = new StringBuilder();
            // This test deletes a seeded address, so it must not share a server with tests that
            // read that address.
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Wagner  #itemMainText");
                // The read form shows the first name at the second value position, which
                // identifies the opened address.
                Shows(host, output, "tap Wagner", "Mira  #fieldWidgetValue.2");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit");
                // Edit switches the form to edit mode, where the same value is shown as an
                // editable label.
                Shows(host, output, "tap Edit", "Mira  #ValueLabel.2");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Delete  #itemMainText");
                // Delete does not act at once; it opens a confirmation dialog whose title the step
                // expects.
                Shows(host, output, "tap Delete", "-- dialog: " + Strings.DeleteDataObjectConfirmationDialogTitle);
                // Confirming the dialog deletes the address and returns to the list, which still
                // shows another seeded address.
                Shows(host, output, "tap " + Strings.DeleteDataObjectRequestSuccessLabel, "Schulz  #itemMainText.2");
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Addresses  #AppSelectorItemLabelId");
                // Recording the buffer's length here limits the later check to output written
                // after this point, since earlier output still contains the deleted entry.
                var from = output.Length;
                // Waiting for another seeded address ensures the reopened list has been written
                // out before it is searched.
                Shows(host, output, "tap Addresses", "Schulz  #itemMainText.2");
                // The lock keeps the host from appending to the buffer while the check reads its
                // tail.
                lock (output)
                {
                    // ToString(from, length) takes only the text written since the list was
                    // reopened, so the deleted address must be absent from that part alone.
                    Assert.DoesNotContain("Wagner  #itemMainText", output.ToString(from, output.Length - from));
                }
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// The address form's deactivate (edit mode) saves the address as deactivated, which the list strikes through. It
        /// changes Schulz, so it runs on its own CRM server replacement.
        /// </summary>
        [Fact]
        public async Task DeactivatingAnAddressStrikesItThroughInTheList()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-editing-").FullName;
            var output = new StringBuilder();
            // This test changes a seeded address's state, so it runs against its own server.
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Schulz  #itemMainText.2");
                Shows(host, output, "tap Schulz", "Tobias  #fieldWidgetValue.2");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit");
                Shows(host, output, "tap Edit", "Tobias  #ValueLabel.2");
                // Deactivate is offered in the edit form's overflow menu and saves the record
                // directly.
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Deactivate  #itemMainText");
                // The record-saved notification shows that deactivating saves the address rather
                // than only changing the form.
                Shows(host, output, "tap Deactivate", Strings.NotificationRecordSaved);
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Addresses  #AppSelectorItemLabelId");
                // The reopened list marks the deactivated address with a struck-through main text.
                Shows(host, output, "tap Addresses", "Schulz  #itemMainText.2  (struck through)");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// The address form's tag block (edit mode) opens the tag picker; the tag chosen there is saved on the server
        /// and shown on the address when it is opened again (on the test's own server: it tags Wagner).
        /// </summary>
        [Fact]
        public async Task ATagChosenOnTheAddressFormIsSavedAndShown()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-editing-").FullName;
            var output = new StringBuilder();
            // This test tags a seeded address, so it runs against its own server.
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Wagner  #itemMainText.3");
                Shows(host, output, "tap Wagner", "Mira  #fieldWidgetValue.2");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit");
                Shows(host, output, "tap Edit", "Mira  #ValueLabel.2");
                // Tapping the tag block opens the picker, which lists the available tags; the step
                // expects two of them.
                Shows(host, output, "tap [TagsEditView]", "Customer  #itemMainText", "Partner  #itemMainText.2");
                // Choosing a tag keeps the picker open with the tag still listed, so the choice is
                // only applied by OK.
                Shows(host, output, "tap Customer", "Customer  #itemMainText");
                // OK closes the picker and returns to the edit form, still in edit mode.
                Shows(host, output, "tap Dialog OK button", "Mira  #ValueLabel.2");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                // After save the form switches back to its read-only view, where values carry the
                // field widget selector.
                Shows(host, output, "tap Save", "Mira  #fieldWidgetValue.2");
                using var client = new HttpClient();
                // Basic authentication sends the user name and password joined by a colon and
                // base64-encoded, as the server's REST API requires.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("anna:anna-secret")));
                // The tags endpoint is addressed by the address's type and id; the relative path
                // is resolved against the server's base address.
                var tags = await client.GetStringAsync(new Uri(address, "genesisrest.svc/v7.0/type/ADDRESS/A1000000000000000000000000000003/tags"));
                // A plain text check on the JSON response: the saved tag must appear as a value
                // entry.
                Assert.Contains("\"value\":\"Customer\"", tags);
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Addresses  #AppSelectorItemLabelId");
                Shows(host, output, "tap Addresses", "Wagner  #itemMainText.3");
                // Reopening the address shows the tag in its rendered tag view, so the saved tag
                // is loaded back from the server.
                Shows(host, output, "tap Wagner", "[BindableRenderableView] Customer");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// In the appointment's edit form the start date is picked anew in its date picker; after OK and Save the
        /// appointment reopens with the new date (on the test's own server: it changes the appointment).
        /// </summary>
        [Fact]
        public async Task PickingAnotherStartDateSavesIt()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-editing-").FullName;
            var output = new StringBuilder();
            using var host = BehindLicence.Start(address, data, output);
            // The deep link opens the seeded appointment directly, so the test can go back to it
            // without walking through the calendar.
            var link = "link gw-mobile://type/APPOINTMENT/B2000000000000000000000000000001";
            // The seed's start is tomorrow 09:00; the date label shows the long date, the read form the short one.
            var start = DateTime.UtcNow.Date.AddDays(1);
            // Picking 36 days after that start gives a date that cannot match the seeded one; for
            // example, if the start is day D+1, the picked date is day D+37.
            var picked = start.AddDays(36);
            // Long builds the edit form's date label: the invariant long form of weekday, day,
            // month name and year, followed by the start date label's selector.
            string Long(DateTime day) => day.ToString("dddd, d MMMM yyyy", CultureInfo.InvariantCulture) + "  #ValueLabel.2";
            try
            {
                Shows(host, output, link, "Offer meeting Hoffmann  #fieldWidgetValue");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit");
                // Entering edit mode must show the seeded start's date in the long format.
                Shows(host, output, "tap Edit", Long(start));
                // Tapping the date label opens the date picker, which shows the current start date
                // in ISO form.
                Shows(host, output, "tap #ValueLabel.2", "[DatePicker #datePicker] " + start.ToString("yyyy-MM-dd"));
                // Typing an ISO date into the picker changes its value; the step waits until the
                // picker shows the new date.
                Shows(host, output, "type #datePicker " + picked.ToString("yyyy-MM-dd"), "[DatePicker #datePicker] " + picked.ToString("yyyy-MM-dd"));
                // OK takes the picked date into the form, which then shows it in the long format.
                Shows(host, output, "tap " + Strings.DialogOkButtonText, Long(picked));
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                // The read form shows the saved start as month/day/year with the unchanged 09:00
                // time, so only the date part was replaced.
                Shows(host, output, "tap Save", picked.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + ", 09:00:00  #fieldWidgetValue.2");
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Calendar");
                // Opening the appointment again through the deep link loads it anew.
                Shows(host, output, link, "Offer meeting Hoffmann  #fieldWidgetValue");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit");
                // The edit form shows the picked date again, so it came back from the server
                // rather than from the earlier form.
                Shows(host, output, "tap Edit", Long(picked));
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// The address form's Salutation (edit mode) opens the selector (its provider allows several values, so a tap
        /// toggles and OK accepts); Dr in place of Ms is saved and shown when Wagner is opened again (own server).
        /// </summary>
        [Fact]
        public async Task ASalutationChosenInEditModeIsSavedAndShown()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-editing-").FullName;
            var output = new StringBuilder();
            // This test changes a seeded address's salutation, so it runs against its own server.
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Wagner  #itemMainText.3");
                Shows(host, output, "tap Wagner", "Mira  #fieldWidgetValue.2");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit");
                // In edit mode the salutation is the ninth value label and shows the seeded value.
                Shows(host, output, "tap Edit", "Ms  #ValueLabel.9");
                // Tapping the ninth container opens the salutation selector, which lists the
                // option to be chosen.
                Shows(host, output, "tap #ValueLabelContainer.9", "Dr  #itemMainText.3");
                // Because the provider allows several values, tapping an option toggles it on
                // without closing the selector.
                Shows(host, output, "tap Dr", "Dr  #itemMainText.3");
                // Tapping the old option toggles it off, leaving only the new one selected; the
                // selector stays open.
                Shows(host, output, "tap Ms", "Dr  #itemMainText.3");
                // OK accepts the selection and writes it to the form's salutation label.
                Shows(host, output, "tap Dialog OK button", "Dr  #ValueLabel.9");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                Shows(host, output, "tap Save", "Mira  #fieldWidgetValue.2");
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Addresses  #AppSelectorItemLabelId");
                Shows(host, output, "tap Addresses", "Wagner  #itemMainText.3");
                // Reopening the address shows the new salutation on the read form, so it came back
                // from the server.
                Shows(host, output, "tap Wagner", "Dr  #fieldWidgetValue");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// In the appointment's edit form a start picked 36 days later moves the end by the appointment's duration (its
        /// time listener), and a note typed in the notes field (a plain text of limited length, edited in place) is saved
        /// with it: the server keeps both and the read form shows them (own server: it changes the appointment).
        /// </summary>
        [Fact]
        public async Task TheEndFollowsAChangedStartAndANoteIsSaved()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-editing-").FullName;
            var output = new StringBuilder();
            // This test changes a seeded appointment, so it runs against its own server.
            using var host = BehindLicence.Start(address, data, output);
            // The picked day is 37 days after today's UTC date; the end is expected to move to the
            // same day.
            var picked = DateTime.UtcNow.Date.AddDays(37);
            // Both the start and the end labels are expected in this invariant long format after
            // the date change.
            var longPicked = picked.ToString("dddd, d MMMM yyyy", CultureInfo.InvariantCulture);
            try
            {
                Shows(host, output, "link gw-mobile://type/APPOINTMENT/B2000000000000000000000000000002", "Service visit Schulz  #fieldWidgetValue");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit");
                // Entering edit mode shows the seeded end time, which stays fixed while only the
                // date moves.
                Shows(host, output, "tap Edit", "15:00:00  #ValueLabel.5");
                Shows(host, output, "tap #ValueLabel.2", "[DatePicker #datePicker]");
                Shows(host, output, "type #datePicker " + picked.ToString("yyyy-MM-dd"));
                // After OK both the start label and the end label show the picked date, which
                // shows the end was moved along with the start.
                Shows(host, output, "tap " + Strings.DialogOkButtonText, longPicked + "  #ValueLabel.2", longPicked + "  #ValueLabel.4");
                // The third container is the notes field; tapping it opens it as an editable text
                // field.
                Shows(host, output, "tap #ValueLabelContainer.3", "[field #Value]");
                Shows(host, output, "type #Value Bring the signed offer");
                // Tapping another container ends the note's editing and shows the typed text as a
                // label.
                Shows(host, output, "tap #ValueLabelContainer.2", "Bring the signed offer  #ValueLabel.6");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                // The read form shows the moved end with its 15:00 time and the saved note, so
                // both were stored together.
                Shows(host, output, "tap Save", picked.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + ", 15:00:00  #fieldWidgetValue.3",
                    "Bring the signed offer  #fieldWidgetValue.5");
                using var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("anna:anna-secret")));
                // The appointment is fetched from the REST API and its fields object is taken for
                // the checks.
                var fields = System.Text.Json.Nodes.JsonNode.Parse(await client.GetStringAsync(new Uri(address, "genesisrest.svc/v6.0/type/APPOINTMENT/B2000000000000000000000000000002")))["fields"];
                // The note must be stored unchanged in the server's notes field.
                Assert.Equal("Bring the signed offer", (string)fields["NOTES"]);
                // AdjustToUniversal turns the stored end into UTC, so it must equal the picked day
                // at 15:00 UTC.
                Assert.Equal(picked.AddHours(15), DateTime.Parse((string)fields["END_DT"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal));
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// Setting the time on the end of an all-day appointment keeps its stored end day, the day after the last day
        /// shown.
        /// </summary>
        [Fact]
        public void SettingTheTimeOfAnAllDayAppointmentsEndKeepsItsStoredDay()
        {
            // A stub repository supplies the appointment type without a server; the two fields the
            // accessor works with are added to it by hand.
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new[] { ObjectTypeNames.Appointment });
            var definition = definitions.ResolveByObjectTypeName(ObjectTypeNames.Appointment);
            // Full rights and database-field status make the end field part of the record and
            // writable.
            definition.AddField(new FieldDefinition(FieldNames.Appointment.End, FieldType.DateTime) { Right = FieldRight.Full, IsDatabaseField = true });
            definition.AddField(new FieldDefinition(FieldNames.Appointment.WholeDay, FieldType.Boolean) { Right = FieldRight.Full, IsDatabaseField = true });
            // The object type is resolved after the fields are added, so it includes them.
            definitions.TryGetObjectType(ObjectTypeNames.Appointment, out ObjectType appointmentType);
            // The stored end day is the day after the last day shown, as all-day appointments
            // store it.
            var stored = new DataObject(ObjectTypeNames.Appointment);
            stored.SetField(FieldNames.Appointment.End, new DateTime(2027, 3, 11));
            stored.SetField(FieldNames.Appointment.WholeDay, true);
            var factory = TestRecords.Factory(definitions);
            // The accessor works on an editing copy of the record, as a form in edit mode does.
            var appointment = factory.CloneForEditing(factory.Create(stored, appointmentType));
            // The accessor is built with the record's end field and the record itself; the first
            // argument is null.
            var end = new AppointmentTimeFieldWidgetValueAccessors.AppointmentEndFieldWidgetValueAccessor(null, new DateTimeInfoProvider(),
                appointment[FieldNames.Appointment.End], appointment);

            // Setting the time to midnight must not change the date part of an all-day end.
            end.Time = TimeSpan.Zero;

            // The stored end must keep its original day after the time change.
            Assert.Equal(new DateTime(2027, 3, 11), appointment[FieldNames.Appointment.End].GetValue<DateTime?>());
        }

        /// <summary>
        /// The address form's Assign company (edit mode) opens the company search; the company found there by a typed term and chosen is
        /// saved as the contact's primary organisation and stays so after the form's save; the saved form shows the company's name, which the server keeps synchronized (on the test's own server: it changes Wagner).
        /// </summary>
        [Fact]
        public async Task AssigningACompanySavesItAsTheContactsPrimaryOrganisation()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-editing-").FullName;
            var output = new StringBuilder();
            // This test assigns a company to a seeded contact, so it runs against its own server.
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Wagner  #itemMainText.3");
                Shows(host, output, "tap Wagner", "Mira  #fieldWidgetValue.2");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Edit");
                Shows(host, output, "tap Edit", "Mira  #ValueLabel.2");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Assign company  #itemMainText");
                // Assign company opens a search page, with its own title, that lists the addresses
                // before any term is typed.
                Shows(host, output, "tap Assign company", "Assign company  #navigationBarTitle", "Schulz  #itemMainText.2");
                // Typing into the search field only fills it; the search runs on the next step.
                Shows(host, output, "type #searchEditText Schu", "[field #searchEditText] Schu");
                // The trailing newline makes the match end at this label, so a label with a
                // suffixed selector on the same item name does not satisfy the step.
                Shows(host, output, "search #searchEditText", "Schulz  #itemMainText\n");
                // Choosing a result returns to the edit form of the contact, still in edit mode.
                Shows(host, output, "tap Schulz", "Mira  #ValueLabel.2");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                // After save the read form shows the company's full name, which the server fills
                // in from the assigned organisation.
                Shows(host, output, "tap Save", "Mira  #fieldWidgetValue.2", "Schulz Logistik  #fieldWidgetValue");
                using var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("anna:anna-secret")));
                // The contact's record is fetched by its id to check the stored reference.
                var wagner = await client.GetStringAsync(new Uri(address, "genesisrest.svc/v6.0/type/ADDRESS/A1000000000000000000000000000003"));
                // The primary organisation must hold the chosen company's id, not its name.
                Assert.Contains("\"PRIMARYORGANISATION\":\"A1000000000000000000000000000002\"", wagner);
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// Saving a new company named like an existing address opens the duplicate check, which lists that address;
        /// back leads to the unsaved form (the test's own server: it counts on Schulz as the seed has it).
        /// </summary>
        [Fact]
        public async Task SavingANewAddressLikeAnExistingOneShowsTheDuplicate()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-editing-").FullName;
            var output = new StringBuilder();
            // This test relies on the seeded address remaining unchanged, so it runs against its
            // own server.
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New company");
                Shows(host, output, "tap New company", "Company  #CaptionWatermark.3");
                Shows(host, output, "tap #ValueLabelContainer.3", "[field #Value]");
                // The typed name matches an existing address, which the duplicate check on save is
                // expected to find.
                Shows(host, output, "type #Value Schulz Logistik");
                Shows(host, output, "tap #ValueLabelContainer", "Schulz Logistik  #ValueLabel");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                // Save opens the duplicate check, whose list shows the existing address with its
                // person and company names.
                Shows(host, output, "tap Save", Strings.AddressDuplicateCheckDialogTitle, "Tobias Schulz, Schulz Logistik  #itemMainText");
                // Going back from the duplicate check returns to the form with the typed name, so
                // nothing was saved.
                Shows(host, output, "tap NavigationBarButton_NavigateBack", "Schulz Logistik  #ValueLabel");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// The opportunity list's new command opens a new opportunity's form; the subject typed, left for another field
        /// (which ends its editing), is saved with it: the opportunity is created on the server and listed again.
        /// </summary>
        [Fact]
        public async Task ANewOpportunityIsCreatedWithItsSubject()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-editing-").FullName;
            var output = new StringBuilder();
            // This test creates an opportunity, so it runs against its own server.
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Opportunities", "Site crane rental  #itemMainText");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New opportunity");
                Shows(host, output, "tap New opportunity", "Subject  #CaptionWatermark");
                // The first container is the subject field of the new opportunity form.
                Shows(host, output, "tap #ValueLabelContainer", "[field #Value]");
                Shows(host, output, "type #Value Fair stand");
                // Tapping the product search field leaves the subject, which ends its editing so
                // the typed subject is in the record before the save.
                Shows(host, output, "tap #opportunityPositionProductSearchEditText");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                Shows(host, output, "tap Save", Strings.NotificationSucessfulObjectCreation);
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Opportunities  #AppSelectorItemLabelId");
                // The reopened list shows the new opportunity, which the server created with the
                // typed subject.
                Shows(host, output, "tap Opportunities", "Fair stand  #itemMainText.2");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// The address list's menu leaves out the new contact person, which needs a company; an address form's opens a
        /// contact person's form with the company's data; its save, past the duplicate check that finds the company's
        /// address, creates the contact person on the server.
        /// </summary>
        [Fact]
        public async Task ANewContactPersonIsSavedPastTheDuplicateCheck()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-editing-").FullName;
            var output = new StringBuilder();
            // This test creates a contact person, so it runs against its own server.
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Schulz  #itemMainText.2");
                // The buffer's length is recorded so the check below reads only the menu opened in
                // the next step.
                var from = output.Length;
                // Waiting for an entry that the list's menu does offer ensures the whole menu has
                // been written before it is searched.
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New company");
                // The lock keeps the host from appending while the menu's output is read.
                lock (output)
                {
                    // Without a company to attach to, the list's menu must not offer a new contact
                    // person.
                    Assert.DoesNotContain("New contact person", output.ToString(from, output.Length - from));
                }
                // Cancelling closes the menu, so the list can be used again.
                Shows(host, output, "tap Dialog cancel");
                Shows(host, output, "tap Schulz", "Tobias  #fieldWidgetValue.2");
                // The address's own form offers a new contact person, as it supplies the company.
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New contact person");
                // The new contact person's form shows the company name taken from the address it
                // was created from.
                Shows(host, output, "tap New contact person", "Schulz Logistik  #ValueLabel.3");
                Shows(host, output, "tap #ValueLabelContainer", "[field #Value]");
                Shows(host, output, "type #Value Krause");
                // Tapping the fourth container ends the name field's editing so the typed name is
                // in the record.
                Shows(host, output, "tap #ValueLabelContainer.4");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                // Save runs the duplicate check, which finds the company's address and stops the
                // save.
                Shows(host, output, "tap Save", Strings.AddressDuplicateCheckDialogTitle);
                // The duplicate check's own overflow menu offers saving anyway.
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", Strings.DialogSave);
                // Saving from the duplicate check creates the contact person despite the match.
                Shows(host, output, "tap " + Strings.DialogSave, Strings.NotificationSucessfulObjectCreation);
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Addresses  #AppSelectorItemLabelId");
                // The reopened list shows the new contact person, so it was created on the server.
                Shows(host, output, "tap Addresses", "Krause  #itemMainText.4");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// An address form's duplicate opens the copy's edit form; its save creates the copy on the test's own server,
        /// which the list shows beside the original.
        /// </summary>
        [Fact]
        public async Task ADuplicatedAddressIsCreatedOnTheServer()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-editing-").FullName;
            var output = new StringBuilder();
            // This test creates a copy of a seeded address, so it runs against its own server.
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText");
                Shows(host, output, "tap Hoffmann", "Lena  #fieldWidgetValue.2");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Duplicate  #itemMainText");
                // Duplicate opens the copy straight in edit mode, with the original's values
                // filled in.
                Shows(host, output, "tap Duplicate", "Lena  #ValueLabel.2");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                // After save the copy's read form shows the copied first name.
                Shows(host, output, "tap Save", "Lena  #fieldWidgetValue.2");
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Addresses  #AppSelectorItemLabelId");
                // The reopened list shows the copied name at a further item position next to the
                // original.
                Shows(host, output, "tap Addresses", "Hoffmann  #itemMainText.4");
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// The task list's menu offers a new ticket: its form refuses the empty mandatory subject and, with one, saves
        /// a task of the server's ticket type (the Troubleticket setting), which the list shows when it opens again.
        /// </summary>
        [Fact]
        public async Task ANewTicketNeedsItsSubjectAndIsCreatedOnTheServer()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-editing-").FullName;
            var output = new StringBuilder();
            // This test creates a ticket, so it runs against its own server.
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                // Waiting for a seeded task confirms the task list has loaded before its menu is
                // used.
                Shows(host, output, "tap Tasks", "Check crane offer  #itemMainText");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New ticket");
                Shows(host, output, "tap New ticket", "Subject  #CaptionWatermark");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                // As with a new task, saving with the mandatory subject empty shows the validation
                // error dialog.
                Shows(host, output, "tap Save", "-- dialog: " + Strings.ErrorTitle, Strings.ErrorMessageHasValidationIssues);
                Shows(host, output, "tap " + Strings.DialogOkButtonText);
                Shows(host, output, "tap #ValueLabelContainer", "[field #Value]");
                Shows(host, output, "type #Value Printer jams");
                // Tapping the second container ends the subject's editing and shows the typed text
                // as a label.
                Shows(host, output, "tap #ValueLabelContainer.2", "Printer jams  #ValueLabel");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                Shows(host, output, "tap Save", Strings.NotificationSucessfulObjectCreation);
                Shows(host, output, "tap NavigationBarButton_NavigateToHome", "Tasks  #AppSelectorItemLabelId");
                Shows(host, output, "tap Tasks", "Printer jams  #itemMainText");

                // BaseAddress lets the requests below use paths relative to the server's address.
                using var client = new System.Net.Http.HttpClient { BaseAddress = address };
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("anna:anna-secret")));
                // The whole task list is read and parsed as a JSON array.
                var tasks = System.Text.Json.Nodes.JsonNode.Parse(await client.GetStringAsync("genesisrest.svc/v6.0/type/TASK/list")).AsArray();
                // Single throws unless exactly one task has the typed subject, so exactly one task
                // was created.
                var ticket = tasks.Single(task => (string)task["fields"]["KEYWORD"] == "Printer jams");
                // The created task must carry the ticket type value in its type field, which is
                // what sets it apart from a plain task.
                Assert.Equal("Ticket", (string)ticket["fields"]["GWSTYPE"]);
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// A new ticket starts at the standard priority (Medium); choosing High has the server's hotline times
        /// calculation set its response and escalation deadlines (2 and 4 hours from its start), which are saved.
        /// </summary>
        [Fact]
        public async Task ChoosingAPriorityOnANewTicketSetsItsResponseTimes()
        {
            await using var server = CrmServer.CrmServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var address = new Uri(server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());
            var data = Directory.CreateTempSubdirectory("gw-editing-").FullName;
            var output = new StringBuilder();
            // This test creates a ticket, so it runs against its own server.
            using var host = BehindLicence.Start(address, data, output);
            try
            {
                Shows(host, output, "tap Tasks", "Check crane offer  #itemMainText");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "New ticket");
                // The new ticket's form opens with the standard priority already set at the fifth
                // value label.
                Shows(host, output, "tap New ticket", "Medium  #ValueLabel.5");
                // Tapping the priority container opens the selector listing the priorities.
                Shows(host, output, "tap #ValueLabelContainer.3", "High  #itemMainText");
                // Choosing a priority closes the selector and writes it to the label.
                Shows(host, output, "tap High", "High  #ValueLabel.5");
                Shows(host, output, "tap #ValueLabelContainer", "[field #Value]");
                Shows(host, output, "type #Value Server down");
                Shows(host, output, "tap #ValueLabelContainer.2", "Server down  #ValueLabel");
                Shows(host, output, "tap NavigationBarButton_ShowOverflowMenu", "Save  #itemMainText");
                // Saving must succeed, since the subject was filled in before.
                Shows(host, output, "tap Save", Strings.NotificationSucessfulObjectCreation);

                using var client = new HttpClient { BaseAddress = address };
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("anna:anna-secret")));
                var tasks = System.Text.Json.Nodes.JsonNode.Parse(await client.GetStringAsync("genesisrest.svc/v6.0/type/TASK/list")).AsArray();
                // Single finds the one created ticket by its subject and takes its fields.
                var fields = tasks.Single(task => (string)task["fields"]["KEYWORD"] == "Server down")["fields"];
                // DateTimeOffset keeps the stored offset, so the deadlines below are compared at
                // the same instant whatever the time zone.
                var start = DateTimeOffset.Parse((string)fields["START_DT"], CultureInfo.InvariantCulture);
                // The server stores the priority under its own value, which differs from the label
                // shown in the form.
                Assert.Equal("Hoch", (string)fields["GWSPRIORITY"]);
                // The response deadline must be 2 hours after the start: a start at 10:00 gives
                // 12:00.
                Assert.Equal(start.AddHours(2), DateTimeOffset.Parse((string)fields["TORESPONSETIME"], CultureInfo.InvariantCulture));
                // The first escalation deadline must be 4 hours after the start: a start at 10:00
                // gives 14:00.
                Assert.Equal(start.AddHours(4), DateTimeOffset.Parse((string)fields["TICKETESCALATIONTIME1"], CultureInfo.InvariantCulture));
            }
            finally
            {
                host.Kill();
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// Saving a new ticket whose notify-changes flag is already set, the user confirms notifying the submitter: the
        /// flag stays set.
        /// </summary>
        [Fact]
        public async Task ConfirmingTheSubmitterNotificationOfATicketKeepsItsNotifyFlagSet()
        {
            var definitions = new ObjectTypeDefinitionRepository();
            // A stub TASK type stands in for the server's definitions, so the listener runs
            // without a server.
            definitions.ConfigureStubObjectTypeDefinitions(new ObjectTypeName[] { "TASK" });
            var stored = new DataObject((ObjectTypeName) "TASK");
            // Both the ticket flag and the notify-changes flag are added as writable boolean
            // fields and set on the stored record.
            foreach (var fieldName in new[] { FieldNames.Task.Ticket, FieldNames.Task.NotificationSendChanges })
            {
                definitions.ResolveByObjectTypeName("TASK").AddField(new FieldDefinition(fieldName, FieldType.Boolean)
                    { Right = FieldRight.Full, IsDatabaseField = true });
                stored.SetField(fieldName, true);
            }
            // The object type is resolved after the fields are added, so it includes them.
            definitions.TryGetObjectType("TASK", out ObjectType taskType);
            var factory = TestRecords.Factory(definitions);
            // The listener works on an editing copy, as a form's save does.
            var ticket = factory.CloneForEditing(factory.Create(stored, taskType));

            // Fakes answer by member name; get_Settings is the CLR name of the Settings property
            // getter.
            var session = Fake<ISession>.Create();
            // The settings ask for the submitter notification dialog when a ticket is created.
            session.Fake.Answers["get_Settings"] = args => new ServerSettings(null) { Ticket = new TicketSettingsObject { ShowNotifySubmitterDialogOnCreate = true } };
            var device = Fake<IDeviceInfoProvider>.Create();
            // A server connection is reported as available.
            device.Fake.Answers["get_ConnectionToTheServerAvailable"] = args => true;
            var dialogs = Fake<IDialogManager>.Create();
            // Every dialog returns Positive, which stands for the user confirming the
            // notification.
            dialogs.Fake.Answers["ShowDialogAsync"] = args => Task.FromResult(DialogResult.Positive);
            // The listener is given the fake session, settings, dialog manager and device info.
            var listener = new TaskTicketNotifySubmitterListener(session.Instance,
                Fake<ISettings>.Create().Instance, dialogs.Instance, device.Instance);

            // OnBeforeSave runs the check a save would run before the ticket is stored.
            await listener.OnBeforeSave(ticket);

            // The recorded calls must include the dialog, so the question was asked before the
            // save.
            Assert.Contains("ShowDialogAsync", dialogs.Fake.Calls);
            // After the confirmation the notify-changes flag must still be true.
            Assert.True(ticket[FieldNames.Task.NotificationSendChanges].GetValue<bool?>());
        }
    }
}
