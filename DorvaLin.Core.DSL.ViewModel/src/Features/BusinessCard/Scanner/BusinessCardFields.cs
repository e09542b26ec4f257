/*
 * Holds the string fields read from a business card, keyed by names such as "firstName" or
 * "zipcode", plus a separate list of free-text notes. Every named property reads through GetField,
 * which turns a missing key into an empty string. TryGetField tells a missing key apart from a
 * stored empty value. Count and enumeration cover only the keyed fields, never the notes. The
 * editable subclass fills the protected dictionary and list, and CloneEditable copies both into a
 * new editable instance.
 */
using System.Collections;
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner
{
    public abstract class BusinessCardFields : IReadOnlyCollection<KeyValuePair<string, string>>
    {
        /// <summary>
        /// Keys use the default case-sensitive ordinal comparison. GetField("ZipCode") therefore
        /// returns an empty string while the value is stored under "zipcode".
        /// </summary>
        protected readonly IDictionary<string, string> Values = new Dictionary<string, string>();
        protected readonly List<string> NotesList = new List<string>();

        public string Title => GetField("title");

        public string FirstName => GetField("firstName");

        public string LastName => GetField("lastName");

        public string Position => GetField("position");

        public string Department => GetField("department");

        public string Company => GetField("company");

        public string Street => GetField("street");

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
        /// Exposes the live list rather than a copy, so notes added or removed later through the
        /// editable subclass show up here.
        /// </summary>
        public IReadOnlyList<string> Notes => NotesList;

        public int Count => Values.Count;

        public string GetField(string fieldName)
        {
            if (!Values.TryGetValue(fieldName, out string value))
            {
                return string.Empty;
            }

            return value;
        }

        public bool TryGetField(string fieldName, out string value)
        {
            return Values.TryGetValue(fieldName, out value);
        }

        /// <summary>
        /// The clone gets its own dictionary and list, so editing it leaves this instance
        /// unchanged. The string values are shared, and strings cannot be changed.
        /// </summary>
        public EditableBusinessCardFields CloneEditable()
        {
            var result = new EditableBusinessCardFields();

            foreach (KeyValuePair<string, string> entry in Values)
            {
                result.SetField(entry.Key, entry.Value);
            }

            result.AddNotes(Notes);

            return result;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
