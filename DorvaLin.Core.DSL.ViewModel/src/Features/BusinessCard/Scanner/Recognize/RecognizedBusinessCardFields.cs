using System.Collections.Generic;


namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Recognize {
    /// <summary>
    /// Immutable read-only base for recognized business card fields.
    /// 
    /// Provides access to recognized fields like Title, FirstName, LastName, Position,
    /// Department, Company, Street, ZipCode, City, Country, Mobile, Phone, Email, Fax, Url, and Notes.
    /// </summary>
    public abstract class RecognizedBusinessCardFields : IReadOnlyCollection<KeyValuePair<string, string>> {
        #region Convenient typed accessors

        public string Title => GetField("title");
        public string FirstName => GetField("firstName");
        public string LastName => GetField("lastName");
        public string Position => GetField("position");
        public string Department => GetField("department");
        public string Company => GetField("company");
        public string Street => GetField("street");
        /// <summary>
        /// The key is all lower case, unlike the camel-cased keys around it.
        /// </summary>
        public string ZipCode => GetField("zipcode");
        public string City => GetField("city");
        public string State => GetField("state");
        public string Postbox => GetField("postbox");
        public string Country => GetField("country");
        public string CountryCode => GetField("countryCode");
        public string Mobile => GetField("mobile");
        public string Phone => GetField("phone");
        public string Email => GetField("email");
        public string Email1 => GetField("email1");
        public string Fax => GetField("fax");
        public string Url => GetField("url");
        public string Url1 => GetField("url1");
        /// <summary>
        /// This is the same list the subclass writes to, so later changes to it show through here.
        /// </summary>
        public IReadOnlyList<string> Notes => NotesList;

        #endregion

        #region Protected fields

        /// <summary>
        /// The reference is fixed but subclasses can still add or change entries. Keys use the
        /// default ordinal, case-sensitive comparer, so "zipcode" and "zipCode" are different
        /// fields.
        /// </summary>
        protected readonly IDictionary<string, string> Values = new Dictionary<string, string>();
        protected readonly List<string> NotesList = new List<string>();

        #endregion

        #region Public methods

        /// <summary>
        /// Gets a field value by name. Returns empty string if field does not exist.
        /// </summary>
        public string GetField(string fieldName) {
            // A null name throws ArgumentNullException from the dictionary.
            if (!Values.TryGetValue(fieldName, out var value)) {
                // A missing field and a field stored as empty look the same here; use TryGetField
                // to tell them apart.
                return string.Empty;
            }

            return value;
        }

        /// <summary>
        /// Tries to get a field value by name.
        /// Returns false if field does not exist.
        /// </summary>
        public bool TryGetField(string fieldName, out string value) {
            return Values.TryGetValue(fieldName, out value);
        }

        /// <summary>
        /// Creates an editable (mutable) copy with all fields.
        /// </summary>
        public EditableRecognizedBusinessCardFields CloneEditable() {
            var editable = new EditableRecognizedBusinessCardFields();
            
            foreach (var kvp in Values) {
                editable.SetField(kvp.Key, kvp.Value);
            }

            // Notes live outside Values, so they are copied separately after the keyed fields.
            editable.AddNotes(Notes);

            return editable;
        }

        #endregion

        #region IReadOnlyCollection implementation

        /// <summary>
        /// Counts only keyed fields; notes are not included, so an instance holding only notes
        /// reports zero.
        /// </summary>
        public int Count => Values.Count;

        /// <summary>
        /// Enumerates keyed fields only, in the dictionary's order; notes must be read through
        /// Notes.
        /// </summary>
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() {
            return Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        #endregion
    }
}
