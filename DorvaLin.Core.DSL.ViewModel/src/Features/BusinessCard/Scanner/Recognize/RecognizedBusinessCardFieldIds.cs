/*
 * Holds the string keys that identify recognized business-card fields; as const fields their
 * values are compiled into each caller, so changing one requires recompiling callers.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Recognize
{
    public static class RecognizedBusinessCardFieldIds
    {
        public const string Degree = "degree";
        public const string Title = "title";
        public const string FirstName = "firstName";
        public const string LastName = "lastName";
        public const string Position = "position";
        public const string Department = "department";
        public const string Company = "company";
        public const string Street = "street";
        /// <summary>
        /// Spelled all lowercase, unlike camel-cased keys such as firstName.
        /// </summary>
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
        /// Second email and URL slots use the suffix 1 beside the unsuffixed keys.
        /// </summary>
        public const string Email1 = "email1";
        public const string Fax = "fax";
        public const string Url = "url";
        public const string Url1 = "url1";
        public const string Notes = "notes";
    }
}
