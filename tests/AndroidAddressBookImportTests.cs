/*
 * Runs the address book handler against a two-card contacts.vcf in a fresh temporary folder that
 * XDG_DATA_HOME points to. It first finds the right check false and the all-contacts group empty.
 * It then grants ContactsPermission through the stub's static Granted set and checks the groups,
 * the listed names and companies, a group's count and a read of one chosen id. The finally block
 * undoes the process-wide changes, the granted permission and the environment variable.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Android.Core.Features.AddressBookImport;
using DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport;
using Plugin.Permissions;
using Xunit;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using Fake = DorvaLin.Tests.DslViewModelAddressDuplicateCheckTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The address book import's Android side (010's AddressBookHandler) over the host's address book, which the data
    /// folder's contacts.vcf gives: without the contacts permission nothing is read; with it both contacts are listed
    /// and only the chosen one is read for the upload.
    /// </summary>
    public class AndroidAddressBookImportTests
    {
        [Fact]
        public async Task TheAddressBookListsItsContactsOnlyWithThePermissionAndReadsTheChosenOnes()
        {
            var data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gw-contacts-" + Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(data, "contacts.vcf"), "BEGIN:VCARD\nFN:Lena Hoffmann\nN:Hoffmann;Lena;;;\nORG:Hoffmann Bau GmbH\n"
                + "TEL;TYPE=WORK:+49 30 1234567\nEND:VCARD\nBEGIN:VCARD\nFN:Tobias Schulz\nN:Schulz;Tobias;;;\nEMAIL:tobias@example.org\nEND:VCARD\n");
            var before = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            // An Application is made only while Application.Context is still null, so one left by
            // an earlier test is reused.
            if (global::Android.App.Application.Context == null)
            {
                new global::Android.App.Application();
            }
            var (dates, datesFake) = Fake.Fake<IDateFormatter>.Create();
            // Any date the handler formats comes out as this one fixed string.
            datesFake.Answers["FormatDateTime"] = args => "12/14/2026";
            var handler = new AddressBookHandler(dates);
            try
            {
                Assert.False(await handler.CheckRightAsync());
                Assert.Empty(await handler.ReadContactsShortInfoAsync(new AddressBookGroupAll()));

                // Granted is static and shared across the process, which is why finally removes
                // this entry again.
                PermissionsImplementation.Granted.Add(typeof(ContactsPermission));
                var groups = await handler.GetGroupsAsync();
                Assert.Equal(2, groups.Length);
                var contacts = await handler.ReadContactsShortInfoAsync(groups[0]);
                // Tobias Schulz's card has no ORG line, so nothing follows his slash.
                Assert.Equal(new[] { "Lena Hoffmann/Hoffmann Bau GmbH", "Tobias Schulz/" }, contacts.Select(contact => contact.FullName + "/" + contact.Company));
                Assert.Equal(2, await handler.GetNumberOfContactsInGroupAsync(groups[1]));
                // Only the second listed contact's id is passed, so exactly one record comes back;
                // its NAME is the family name from the card's N line.
                var read = Assert.Single(await handler.ReadContactsAsync(groups[0], null, new[] { contacts[1].Id }));
                Assert.Equal("Schulz", read.GetField("NAME"));
            }
            finally
            {
                PermissionsImplementation.Granted.Remove(typeof(ContactsPermission));
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", before);
                Directory.Delete(data, true);
            }
        }
    }
}
