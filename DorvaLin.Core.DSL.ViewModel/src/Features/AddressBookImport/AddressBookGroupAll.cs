/*
 * Stands for all contacts, with a localized name and the fixed Id "All". It keeps reference
 * equality.
 */
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
    public class AddressBookGroupAll : IAddressBookGroup
    {
        public string Name { get; } = Strings.ContactImportAllContactsGroupName;

        public object Id { get; } = "All";
    }
}
