/*
 * Implements the platform address book handler with fixed results that describe an empty address
 * book. The access check always succeeds, no groups exist, every group reports no contacts, reads
 * return empty results and counts are zero. Each result comes from an already completed task, so
 * awaiting it never waits. The group, folder, selection and cancellation token passed in are not
 * read.
 */
using VelreRa.Storage;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
    public class DummyPlatformAddressBookHandler : IPlatformAddressBookHandler
    {
        public Task<bool> CheckRightAsync()
        {
            return Task.FromResult(true);
        }

        public Task<bool> GroupContainsContacts(IAddressBookGroup group)
        {
            return Task.FromResult(false);
        }

        public Task<IReadOnlyList<ImportContactShortInfo>> ReadContactsShortInfoAsync(IAddressBookGroup group)
        {
            return Task.FromResult((IReadOnlyList<ImportContactShortInfo>) Array.Empty<ImportContactShortInfo>());
        }

        public Task<AddressBookContacts> ReadContactsAsync(IAddressBookGroup group, ICrossPlatformFolder importFolder, IEnumerable<string> selectedContacts)
        {
            return Task.FromResult(new AddressBookContacts());
        }

        public Task<int> GetNumberOfContactsInGroupAsync(IAddressBookGroup group, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            return Task.FromResult(0);
        }

        public Task<IAddressBookGroup[]> GetGroupsAsync()
        {
            return Task.FromResult(Array.Empty<IAddressBookGroup>());
        }
    }
}
