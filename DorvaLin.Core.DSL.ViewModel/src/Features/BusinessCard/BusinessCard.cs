/*
 * Holds one business card: caption and value pairs for personal and company fields, typed lists of
 * addresses, emails, phone numbers, fax numbers and URLs, an optional revision time and an
 * optional image. The constructor and setters are private, so cards come only from the nested
 * BusinessCardBuilder. Its With methods change one card created when the builder is made and
 * return the builder for chaining, and Build hands back that same card. The single-value methods
 * turn null into an empty string. The list methods ignore empty input and keep at most one entry
 * per type, with a later call replacing an earlier one.
 */
using System;
using System.Collections.Generic;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard
{
    public class BusinessCard
    {
        public enum BusinessCardType
        {
            Individual,
            Company
        }
        public BusinessCardType Type { get; }

        /// <summary>
        /// Each value has a caption string beside it. Both start empty, and the builder coalesces
        /// null to empty, so these properties are never null.
        /// </summary>
        public string SalutationCaption { get; private set; } = string.Empty;
        public string Salutation { get; private set; } = string.Empty;

        public string HonorificPrefixCaption { get; private set; } = string.Empty;
        public string HonorificPrefix { get; private set; } = string.Empty;
        
        public string FirstNameCaption { get; private set; } = string.Empty;
        public string FirstName { get; private set; } = string.Empty;
        
        public string LastNamePrefixCaption { get; private set; } = string.Empty;
        public string LastNamePrefix { get; private set; } = string.Empty;
        
        public string LastNameCaption { get; private set; } = string.Empty;
        public string LastName { get; private set; } = string.Empty;

        public string BirthdayCaption { get; private set; } = string.Empty;
        public string Birthday { get; private set; } = string.Empty;

        public string TitleCaption { get; private set; } = string.Empty;
        public string Title { get; private set; } = string.Empty;
        
        public string CompanyNameCaption { get; private set; } = string.Empty;
        public string CompanyName { get; private set; } = string.Empty;

        public string DepartmentCaption { get; private set; } = string.Empty;
        public string Department { get; private set; } = string.Empty;

        /// <summary>
        /// Read-only view for callers; the nested builder writes to the private list directly.
        /// </summary>
        public IReadOnlyList<BusinessCardAddress> Addresses => _addresses;
        private readonly List<BusinessCardAddress> _addresses = new List<BusinessCardAddress>();

        public IReadOnlyList<BusinessCardEmail> Emails => _emails;
        private readonly List<BusinessCardEmail> _emails = new List<BusinessCardEmail>();

        public IReadOnlyList<BusinessCardPhone> PhoneNumbers => _phoneNumbers;
        private readonly List<BusinessCardPhone> _phoneNumbers = new List<BusinessCardPhone>();

        public IReadOnlyList<BusinessCardPhone> FaxNumbers => _faxNumbers;
        private readonly List<BusinessCardPhone> _faxNumbers = new List<BusinessCardPhone>();

        public IReadOnlyList<BusinessCardUrl> Urls => _urls;
        private readonly List<BusinessCardUrl> _urls = new List<BusinessCardUrl>();

        /// <summary>
        /// Stays null unless WithRevision is called.
        /// </summary>
        public DateTime? Revision { get; private set; } = null;

        /// <summary>
        /// Stays null unless WithImage is called, and WithImage stores null as given.
        /// </summary>
        public ICrossPlatformFile Image { get; private set; }

        /// <summary>
        /// Common base for list entries. Caption is stored as given, so unlike the other item
        /// strings it is not turned from null into empty.
        /// </summary>
        public abstract class BusinessCardItem
        {
            public string Caption { get; }

            protected BusinessCardItem( string caption )
            {
                Caption = caption;
            }
        }

        public enum BusinessCardAddressType
        {
            Work,
            Home,
        }
        public class BusinessCardAddress : BusinessCardItem
        {
            public BusinessCardAddressType Type { get; }
            public string Street { get; }
            public string Town { get; }
            public string State { get; }
            public string ZipCode { get; }
            public string Country { get; }
            public string PostBox { get; }

            /// <summary>
            /// The parameter order here is street, town, state, zipCode, country, postBox.
            /// WithAddress takes state after zipCode and country, so it reorders the values when
            /// calling this constructor.
            /// </summary>
            public BusinessCardAddress( string caption, BusinessCardAddressType type, string street, string town, string state, string zipCode, string country, string postBox )
                : base( caption )
            {
                Type = type;
                Street = street ?? String.Empty;
                Town = town ?? String.Empty;
                State = state ?? String.Empty;
                ZipCode = zipCode ?? String.Empty;
                Country = country ?? String.Empty;
                PostBox = postBox ?? String.Empty;
            }
        }

        public enum BusinessCardEmailType
        {
            Default,
            Work,
            Home,
        }
        public class BusinessCardEmail : BusinessCardItem
        {
            public BusinessCardEmailType Type { get; }
            public string Address { get; }
            public BusinessCardEmail( string caption, BusinessCardEmailType type, string address )
                : base( caption )
            {
                Type = type;
                Address = address ?? String.Empty;
            }
        }

        public enum BusinessCardPhoneType
        {
            Work,
            Home,
            Mobile,
        }
        public class BusinessCardPhone : BusinessCardItem
        {
            public BusinessCardPhoneType Type { get; }
            public string Number { get; }
            public BusinessCardPhone( string caption, BusinessCardPhoneType type, string number )
                : base( caption )
            {
                Type = type;
                Number = number ?? String.Empty;
            }
        }

        public enum BusinessCardUrlType
        {
            Work,
            Home,
        }
        public class BusinessCardUrl : BusinessCardItem
        {
            public BusinessCardUrlType Type { get; }
            public string Address { get; }
            public BusinessCardUrl( string caption, BusinessCardUrlType type, string address )
                : base( caption )
            {
                Type = type;
                Address = address ?? String.Empty;
            }
        }

        /// <summary>
        /// Private, so a card can only be created by the nested builder.
        /// </summary>
        private BusinessCard( BusinessCardType type )
        {
            Type = type;
        }

        public class BusinessCardBuilder
        {
            /// <summary>
            /// Created once in the builder's constructor. Every With call mutates it and Build
            /// returns it, so With calls made after Build still change a card already handed out.
            /// </summary>
            private readonly BusinessCard _businessCard;

            public BusinessCardBuilder( BusinessCardType type )
            {
                _businessCard = new BusinessCard( type );
            }

            /// <summary>
            /// Overwrites both caption and value on every call, with no empty check. Passing null
            /// therefore clears a value set earlier, which the list methods below do not do.
            /// </summary>
            public BusinessCardBuilder WithSalutation( string caption, string salutation )
            {
                _businessCard.SalutationCaption = caption ?? String.Empty;
                _businessCard.Salutation = salutation ?? String.Empty;

                return this;
            }

            public BusinessCardBuilder WithHonorificPrefix( string caption, string honorificPrefix )
            {
                _businessCard.HonorificPrefixCaption = caption ?? String.Empty;
                _businessCard.HonorificPrefix = honorificPrefix ?? String.Empty;

                return this;
            }

            public BusinessCardBuilder WithFirstName( string caption, string firstName )
            {
                _businessCard.FirstNameCaption = caption ?? String.Empty;
                _businessCard.FirstName = firstName ?? String.Empty;

                return this;
            }

            public BusinessCardBuilder WithLastNamePrefix( string caption, string lastNamePrefix )
            {
                _businessCard.LastNamePrefixCaption = caption ?? String.Empty;
                _businessCard.LastNamePrefix = lastNamePrefix ?? String.Empty;

                return this;
            }

            public BusinessCardBuilder WithLastName( string caption, string lastName )
            {
                _businessCard.LastNameCaption = caption ?? String.Empty;
                _businessCard.LastName = lastName ?? String.Empty;

                return this;
            }

            public BusinessCardBuilder WithBirthday( string caption, DateTime birthday )
            {
                // Keeps only the date part in "yyyy-MM-dd" form. For example, 5 March 1990 at
                // 14:30 becomes "1990-03-05".
                return WithBirthday( caption, birthday.ToString( "yyyy-MM-dd" ) );
            }

            public BusinessCardBuilder WithBirthday( string caption, string birthday )
            {
                _businessCard.BirthdayCaption = caption ?? String.Empty;
                _businessCard.Birthday = birthday ?? String.Empty;

                return this;
            }

            public BusinessCardBuilder WithTitle( string caption, string title )
            {
                _businessCard.TitleCaption = caption ?? String.Empty;
                _businessCard.Title = title ?? String.Empty;

                return this;
            }

            public BusinessCardBuilder WithCompanyName( string caption, string companyName )
            {
                _businessCard.CompanyNameCaption = caption ?? String.Empty;
                _businessCard.CompanyName = companyName ?? String.Empty;

                return this;
            }

            public BusinessCardBuilder WithDepartment( string caption, string department )
            {
                _businessCard.DepartmentCaption = caption ?? String.Empty;
                _businessCard.Department = department ?? String.Empty;

                return this;
            }

            /// <summary>
            /// The address is skipped only when all six parts are null or empty. In that case any
            /// existing address of the same type is left untouched.
            /// </summary>
            public BusinessCardBuilder WithAddress( string caption, BusinessCardAddressType type, string street, string town, string zipCode, string country, string state = null, string postBox = null )
            {
                if ( string.IsNullOrEmpty( street ) && string.IsNullOrEmpty( town ) && string.IsNullOrEmpty( state ) && string.IsNullOrEmpty( zipCode ) && string.IsNullOrEmpty( country ) && string.IsNullOrEmpty( postBox ) )
                    return this;

                // Removing before adding keeps one address per type, and the list order follows
                // the latest call. For example, Work, then Home, then Work again gives [Home,
                // Work].
                _businessCard._addresses.RemoveAll( existing => existing.Type == type );
                // Arguments are passed in the constructor's order, with state before zipCode.
                _businessCard._addresses.Add( new BusinessCardAddress( caption, type, street, town, state, zipCode, country, postBox ) );

                return this;
            }

            /// <summary>
            /// A null or empty address returns early, so it cannot clear a stored email of that
            /// type. Otherwise the entry of the same type is replaced and moved to the end.
            /// </summary>
            public BusinessCardBuilder WithEmail( string caption, BusinessCardEmailType type, string address )
            {
                if ( string.IsNullOrEmpty( address ) )
                    return this;

                _businessCard._emails.RemoveAll( existing => existing.Type == type );
                _businessCard._emails.Add( new BusinessCardEmail( caption, type, address ) );

                return this;
            }

            /// <summary>
            /// Same skip-or-replace rule, applied to the phone list and keyed by
            /// BusinessCardPhoneType.
            /// </summary>
            public BusinessCardBuilder WithPhoneNumber( string caption, BusinessCardPhoneType type, string number )
            {
                if ( string.IsNullOrEmpty( number ) )
                    return this;

                _businessCard._phoneNumbers.RemoveAll( existing => existing.Type == type );
                _businessCard._phoneNumbers.Add( new BusinessCardPhone( caption, type, number ) );

                return this;
            }

            /// <summary>
            /// Uses the same BusinessCardPhone type as phone numbers but a separate list. A Work
            /// fax and a Work phone can therefore both exist.
            /// </summary>
            public BusinessCardBuilder WithFaxNumber( string caption, BusinessCardPhoneType type, string number )
            {
                if ( string.IsNullOrEmpty( number ) )
                    return this;

                _businessCard._faxNumbers.RemoveAll( existing => existing.Type == type );
                _businessCard._faxNumbers.Add( new BusinessCardPhone( caption, type, number ) );

                return this;
            }

            /// <summary>
            /// Same skip-or-replace rule for URLs, keyed by BusinessCardUrlType.
            /// </summary>
            public BusinessCardBuilder WithUrl( string caption, BusinessCardUrlType type, string address )
            {
                if ( string.IsNullOrEmpty( address ) )
                    return this;

                _businessCard._urls.RemoveAll( existing => existing.Type == type );
                _businessCard._urls.Add( new BusinessCardUrl( caption, type, address ) );

                return this;
            }

            /// <summary>
            /// Stored exactly as given, and a later call overwrites it.
            /// </summary>
            public BusinessCardBuilder WithRevision( DateTime revision )
            {
                _businessCard.Revision = revision;

                return this;
            }

            public BusinessCardBuilder WithImage( ICrossPlatformFile image )
            {
                _businessCard.Image = image;

                return this;
            }

            /// <summary>
            /// Returns the builder's single instance without checking anything. Repeated calls
            /// return the same object, and a Company card may still carry individual fields such as
            /// FirstName.
            /// </summary>
            public BusinessCard Build()
            {
                return _businessCard;
            }
        }
    }
}
