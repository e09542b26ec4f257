/*
 * A contact group whose equality and hash depend on both Name and Id, so it can serve as a
 * dictionary key. It only equals other AddressBookGroup objects, never AddressBookGroupAll.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
    public class AddressBookGroup: IAddressBookGroup
    {
        public string Name { get; }

        public object Id { get; }


        public AddressBookGroup(string name, object id)
        {
            Name = name;
            Id = id;
        }


        public override bool Equals(object obj)
        {
            var other = obj as AddressBookGroup;

            return other != null && Equals(other);
        }

        protected bool Equals(AddressBookGroup other)
        {
            // Id uses the static object.Equals, so boxed 5 equals boxed 5, but 5 and 5L differ.
            return string.Equals(Name, other.Name) && Equals(Id, other.Id);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((Name != null ? Name.GetHashCode() : 0) * 397) ^ (Id != null ? Id.GetHashCode() : 0);
            }
        }
    }
}
