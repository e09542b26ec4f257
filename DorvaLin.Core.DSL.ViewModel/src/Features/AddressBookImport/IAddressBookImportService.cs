/*
 * Declares an address-book import service covering access requests, group listing, contact counts
 * and previews, starting an import from a form, a running flag with status event, and dismissible
 * last-import messages.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
    public interface IAddressBookImportService
    {
        Task<bool> RequestAddressBookAccessAsync();

        Task OpenAddressImportFormAsync();

        Task<IAddressBookGroup[]> GetGroupsAsync();

        /// <summary>
        /// Returns a string paired with an int; the cancellation token is nullable and optional.
        /// </summary>
        Task<Tuple<string, int>> GetNumberOfContactsInGroupAsync(
            IAddressBookGroup group,
            CancellationToken? cancellationToken = null);

        Task<bool> GroupContainsContactsAsync(IAddressBookGroup group);

        Task StartAddressImportAsync(IFormViewModel addressImportForm);

        event EventHandler<bool> ImportStatusChanged;

        bool ImportIsRunning { get; }

        IEnumerable<string> GetLastAddressImportInfoMessage();

        void DismissLastAddressImportInfoMessage();

        Task<IReadOnlyList<ImportContactShortInfo>> GetContactsShortInfoInGroup(IAddressBookGroup group);
    }
}
