/*
 * Holds a fixed summary of one contact: its full name, company and id, all set once in the
 * constructor.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
    public class ImportContactShortInfo
    {
        public string FullName { get; }
        public string Company { get; }
        public string Id { get; }

        public ImportContactShortInfo(string fullName, string company, string id)
        {
            FullName = fullName;
            Company = company;
            Id = id;
        }
    }
}
