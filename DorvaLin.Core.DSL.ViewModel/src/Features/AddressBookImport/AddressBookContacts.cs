/*
 * A list of contacts that is read-only through IReadOnlyList but still grows through Add. GetRange
 * and Where return new AddressBookContacts instances, not live views, so later changes to either
 * collection don't affect the other. The public constructor copies its input, while the private
 * one wraps a list as it is.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;


namespace DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport
{
    public class AddressBookContacts : IReadOnlyList<DataObject>
    {
        private readonly List<DataObject> _contacts;

        public int Count
        {
            get
            {
                return _contacts.Count;
            }
        }

        public DataObject this[int index]
        {
            get
            {
                return _contacts[index];
            }
        }

        public AddressBookContacts()
        {
            _contacts = new List<DataObject>();
        }

        /// <summary>
        /// Stores the list without copying it; GetRange passes the fresh list that List.GetRange
        /// already builds, so no second copy is made.
        /// </summary>
        private AddressBookContacts(List<DataObject> dataObjects)
        {
            _contacts = dataObjects;
        }

        public AddressBookContacts(IEnumerable<DataObject> dataObjects)
        {
            // A null source gives an empty collection instead of throwing.
            _contacts = new List<DataObject>(dataObjects ?? Enumerable.Empty<DataObject>());
        }

        public void Add(DataObject dataObject)
        {
            _contacts.Add(dataObject);
        }

        /// <summary>
        /// The range must lie inside the list; for example, with 10 contacts GetRange(8, 5) throws.
        /// </summary>
        public AddressBookContacts GetRange(int startIndex, int count)
        {
            return new AddressBookContacts(_contacts.GetRange(startIndex, count));
        }

        /// <summary>
        /// Called on this type, this method is used instead of LINQ's Where. The filter runs at
        /// once, because the constructor copies the results.
        /// </summary>
        public AddressBookContacts Where(Func<DataObject, bool> whereFunc)
        {
            return new AddressBookContacts(_contacts.Where(whereFunc));
        }

        public IEnumerator<DataObject> GetEnumerator()
        {
            return _contacts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
