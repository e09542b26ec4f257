/*
 * Declares platform address-book access: rights check, group listing, contact presence and count
 * per group, short contact infos, and reading selected contacts given an import folder.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
    public interface IPlatformAddressBookHandler
    {
        Task<AddressBookContacts> ReadContactsAsync(
            IAddressBookGroup group,
            ICrossPlatformFolder importFolder,
            IEnumerable<string> selectedContacts);

        /// <summary>
        /// Returns a plain int, whereas IAddressBookImportService pairs the count with a string.
        /// </summary>
        Task<int> GetNumberOfContactsInGroupAsync(
            IAddressBookGroup group,
            CancellationToken? cancellationToken = null);

        Task<IAddressBookGroup[]> GetGroupsAsync();

        Task<bool> CheckRightAsync();

        Task<bool> GroupContainsContacts(IAddressBookGroup group);

        Task<IReadOnlyList<ImportContactShortInfo>> ReadContactsShortInfoAsync(IAddressBookGroup group);
    }
}
