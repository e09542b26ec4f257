/*
 * String keys for the fields a business card scan can fill, covering name parts, job, company,
 * postal address, phone numbers, e-mail and web addresses, and notes.
 */
#pragma warning disable CS1591

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner
{
    public static class BusinessCardFieldIds
    {
        /// <summary>
        /// Spellings mix camelCase ("firstName", "countryCode") and all-lowercase ("zipcode"), so
        /// keys must be used exactly as written.
        /// </summary>
        public const string Degree = "degree";
        public const string Title = "title";
        public const string FirstName = "firstName";
        public const string LastName = "lastName";
        public const string Position = "position";
        public const string Department = "department";
        public const string Company = "company";
        public const string Street = "street";
        public const string ZipCode = "zipcode";
        public const string City = "city";
        public const string State = "state";
        public const string Postbox = "postbox";
        public const string Country = "country";
        public const string CountryCode = "countryCode";
        public const string Mobile = "mobile";
        public const string Phone = "phone";
        public const string Email = "email";
        /// <summary>
        /// Email1 and Url1 are distinct keys next to Email and Url.
        /// </summary>
        public const string Email1 = "email1";
        public const string Fax = "fax";
        public const string Url = "url";
        public const string Url1 = "url1";
        public const string Notes = "notes";
    }
}
